using System;
using System.Collections.Generic;
using Ralvania.Family.Subscription;

namespace Ralvania.Family.PurchaseMenu
{
    /// <summary>
    /// Lists the plans and one-time products on sale. A click on one (OnPlanClicked, OnNonConsumableClicked) raises
    /// its event with the product id and disables the buttons until they are enabled again.
    /// </summary>
    public class ChoosePlanView : valrovia.ViewSystem.View
    {
        public event Action<string> OnPlanSelected;
        public event Action<string> OnNonConsumableIAPSelected;

        public IEnumerable<SubscriptionPlanViewData> SubscriptionPlans { get; set; }
        public IEnumerable<NonConsumableIAPViewData> NonConsumables { get; set; }
        public bool ButtonsEnabled { get; protected set; } = true;

        public void OnPlanClicked(string planCode)
        {
            if (Click())
                OnPlanSelected?.Invoke(planCode);
        }

        public void OnNonConsumableClicked(string planCode)
        {
            if (Click())
                OnNonConsumableIAPSelected?.Invoke(planCode);
        }

        protected virtual bool Click()
        {
            if (!ButtonsEnabled)
                return false;
            ButtonsEnabled = false;
            return true;
        }
    }
}
