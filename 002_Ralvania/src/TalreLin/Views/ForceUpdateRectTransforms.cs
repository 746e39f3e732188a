using System;
using UnityEngine;

namespace TalreLin.Views
{
    /// <summary>
    /// Lets a view whose content changed ask for its layout to be redone once, at the end of the frame (LateUpdate),
    /// after every change of that frame; the callback, if any, runs then.
    /// </summary>
    public class ForceUpdateRectTransforms : MonoBehaviour
    {
        bool pending;
        Action onUpdated;

        public void ForceUpdateOnNextLateUpdate(Action onUpdated)
        {
            pending = true;
            this.onUpdated = onUpdated;
        }

        void LateUpdate()
        {
            if (!pending)
                return;
            pending = false;
            onUpdated?.Invoke();
        }
    }
}
