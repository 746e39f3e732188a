using System;
using UniRx;

namespace Ralvania.Family
{
    /// <summary>
    /// Keeps the player out of screens that need the internet: the "no connection" popup comes back after each
    /// retry until the connection is there.
    /// </summary>
    public class InternetGate
    {
        readonly RalvaniaFamilyManager manager;

        public InternetGate(RalvaniaFamilyManager manager)
        {
            this.manager = manager;
        }

        /// <summary>
        /// onConnected (may be null) runs once a retry finds the connection; disposing closes the popup.
        /// </summary>
        public IDisposable ShowNoConnectionPopup(Action onConnected)
        {
            IDisposable popup = null;
            var closed = false;
            Action show = null;
            show = () => popup = manager.UserDialogManager.RequestAlert(manager.LocalizeText("no_internet_connection"), manager.LocalizeText("retry"))
                .Subscribe(_ =>
                {
                    if (manager.IsInternetReachable)
                        onConnected?.Invoke();
                    else if (!closed)
                        show();
                });
            show();
            return Disposable.Create(() =>
            {
                closed = true;
                popup.Dispose();
            });
        }
    }

    /// <summary>
    /// The host's busy indicator: visible while any handle given by Show is not disposed.
    /// </summary>
    public class Spinner
    {
        int shown;

        public bool Visible => shown > 0;

        public IDisposable Show()
        {
            shown++;
            return Disposable.Create(() => shown--);
        }
    }
}
