/*
 * Keeps the subscription screen's state as properties (spinner, skip button, email) and turns
 * button clicks into events for its controller. Skip and already-purchased clicks pass through
 * Click, so they are dropped while the spinner shows; login and no-access clicks are not gated.
 * The already-purchased panel opens over the screen, and closing it or going back from it turns
 * the buttons back on.
 */
using System;
using System.Collections.Generic;
using Ralvania.Family.PurchaseMenu;
using UnityEngine;

namespace Ralvania.Family.Subscription
{
    /// <summary>
    /// The subscription screen: the plans to choose from, and the login, "already purchased" and skip buttons,
    /// whose clicks (the On...Clicked methods) raise the events its controller listens to.
    /// </summary>
    public class SubscriptionScreenView : ChoosePlanView
    {
        [SerializeField] AlreadyPurchasedView alreadyPurchasedView;
        [SerializeField] List<AppIcon> appIcons = new List<AppIcon>();

        public event Action<string> OnSkipPayment;
        public event Action OnLoginSelected;
        public event Action OnAlreadyPurchasedSelected;
        public event Action OnNoAccessSelected;

        public bool SpinnerVisible { get; private set; }
        public bool SkipButtonVisible { get; private set; }
        public string Email { get; private set; }

        public void Initialize(LegacyAppsInstallInstructions legacyAppsInstallInstructions, FreeplayType freeplayType, LoggedInStatusProvider loggedInStatusProvider)
        {
            // The skip button shows for every free play type except None.
            SkipButtonVisible = freeplayType != FreeplayType.None;
        }

        public void InitializeButtonWithEmail(string email)
        {
            Email = email;
        }

        public void ShowSpinner()
        {
            SpinnerVisible = true;
        }

        public void HideSpinner()
        {
            SpinnerVisible = false;
        }

        public void ReEnablePaymentScreenButtons()
        {
            // Drops the spinner and turns the buttons back on; the already-purchased panel's close
            // and back both end here.
            SpinnerVisible = false;
            ButtonsEnabled = true;
        }

        public void TransitionToAlreadyPurchasedView()
        {
            // Removing the handlers before adding them keeps one of each however often the panel
            // opens; otherwise a second opening would run CloseAlreadyPurchasedView twice per
            // click.
            alreadyPurchasedView.OnClose -= CloseAlreadyPurchasedView;
            alreadyPurchasedView.OnBack -= CloseAlreadyPurchasedView;
            alreadyPurchasedView.OnLogin -= OnLoginClicked;
            alreadyPurchasedView.OnClose += CloseAlreadyPurchasedView;
            alreadyPurchasedView.OnBack += CloseAlreadyPurchasedView;
            alreadyPurchasedView.OnLogin += OnLoginClicked;
            alreadyPurchasedView.Visible = true;
            alreadyPurchasedView.Initialize(appIcons, false, Application.identifier);
        }

        void CloseAlreadyPurchasedView()
        {
            alreadyPurchasedView.Visible = false;
            ReEnablePaymentScreenButtons();
        }

        // The spinner covers the buttons.
        protected override bool Click()
        {
            // The spinner check comes first, so base Click is not even called while the spinner
            // shows.
            return !SpinnerVisible && base.Click();
        }

        public void OnSkipClicked(string clickLocation)
        {
            if (Click())
                OnSkipPayment?.Invoke(clickLocation);
        }

        public void OnLoginClicked()
        {
            // Not gated by Click: it also answers the panel's login button, and fires even while
            // the spinner shows.
            OnLoginSelected?.Invoke();
        }

        public void OnAlreadyPurchasedClicked()
        {
            if (Click())
                OnAlreadyPurchasedSelected?.Invoke();
        }

        public void OnNoAccessClicked()
        {
            OnNoAccessSelected?.Invoke();
        }
    }
}
