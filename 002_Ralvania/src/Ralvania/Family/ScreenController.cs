using System;
using TalreLin.Analytics;
using UniRx;
using UnityEngine;

namespace Ralvania.Family
{
    /// <summary>
    /// A host screen: the sequence Launch returns opens the screen with the manager's services once subscribed to,
    /// and gives the one completion the screen ends with.
    /// </summary>
    public abstract class ScreenController : MonoBehaviour
    {
        IObserver<ScreenCompletionDefault> completion;

        protected RalvaniaFamilyManager Manager { get; private set; }
        protected IAnalytics Analytics => Manager.Analytics;
        protected Session Session => Manager.Session;

        public IObservable<ScreenCompletionDefault> Launch(RalvaniaFamilyManager manager, ScreenLaunchData screenLaunchData)
        {
            return Observable.Create<ScreenCompletionDefault>(observer =>
            {
                Manager = manager;
                completion = observer;
                Launch(screenLaunchData);
                return Disposable.Create(() => completion = null);
            });
        }

        protected abstract void Launch(ScreenLaunchData screenLaunchData);

        protected void Complete(ScreenCompletionDefault screenCompletion)
        {
            var observer = completion;
            observer?.OnNext(screenCompletion);
            observer?.OnCompleted();
        }
    }

    public abstract class ScreenController<TView> : ScreenController
    {
        [SerializeField] TView screen;

        protected TView Screen => screen;
    }

    /// <summary>
    /// What a screen is opened with; screens launched without data get null.
    /// </summary>
    public class ScreenLaunchData
    {
    }

    /// <summary>
    /// How a screen ended; each screen's own completion says where to go next.
    /// </summary>
    public class ScreenCompletionDefault
    {
    }
}
