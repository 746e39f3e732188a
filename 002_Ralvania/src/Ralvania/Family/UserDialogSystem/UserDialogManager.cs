using System;
using System.Collections.Generic;
using Ralvania.Family.RateApp;
using UniRx;
using UnityEngine;

namespace Ralvania.Family.UserDialogSystem
{
    /// <summary>
    /// The host's popups. Each request opens a dialog (in Open, for the UI to show) that stays until the player's
    /// answer is given with Close; disposing the subscription closes it unanswered.
    /// </summary>
    public class UserDialogManager
    {
        public enum DialogType
        {
            Alert,
            ParentGate,
            FreeplayInfo
        }

        public class Dialog
        {
            internal Action<bool> answer;

            public DialogType Type { get; internal set; }
            public string Message { get; internal set; }
            public string Button { get; internal set; }

            /// <summary>
            /// Alert: true when closed by its button. Parent gate: passed. Free play info: play for free (else buy).
            /// </summary>
            public void Close(bool choice) => answer(choice);
        }

        readonly List<Dialog> open = new List<Dialog>();

        public IReadOnlyList<Dialog> Open => open;

        public IObservable<bool> RequestAlert(string message, string button)
        {
            return Request(DialogType.Alert, message, button);
        }

        public IObservable<bool> Request(DialogType type, string message, string button)
        {
            return Observable.Create<bool>(observer =>
            {
                var dialog = new Dialog { Type = type, Message = message, Button = button };
                dialog.answer = choice =>
                {
                    open.Remove(dialog);
                    observer.OnNext(choice);
                    observer.OnCompleted();
                };
                open.Add(dialog);
                return Disposable.Create(() => open.Remove(dialog));
            });
        }

        /// <summary>
        /// The app store's review dialog belongs to the device, which is not here, so it is dismissed at once.
        /// </summary>
        public IObservable<RateAppResult> RequestRateApp()
        {
            Debug.Log("RequestRateApp: no store review dialog on this device");
            return Observable.Return(RateAppResult.Dismissed);
        }
    }
}
