/*
 * Shows the screen for a user whose purchase is already on record, optionally with instructions
 * about a legacy app. Initialize sets it up: it stores the icon list and shows exactly one of the
 * cross and back buttons. It fills the legacy label and icon from the family manager's settings
 * and picks the app icon by bundle id. Each button handler only raises its matching event, so the
 * owning flow decides what close, back, login, reinstall instructions and contact support do.
 */
using Ralvania.Family.Service;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Cysharp.Threading.Tasks;
using valrovia.ViewSystem;
using TalreLin.Views;
using TalreLin.Analytics;
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine.Localization.Settings;

namespace Ralvania.Family.PurchaseMenu
{

    public class AlreadyPurchasedView : valrovia.ViewSystem.View
    {

        [SerializeField] private ForceUpdateRectTransforms forceUpdateRectTransforms;
        [SerializeField] private Text alreadyPurchasedLagacyVersionLabel;
        [SerializeField] private Image ralvaniaAppIcon;
        [SerializeField] private Image lagacyAppIcon;
        [SerializeField] private GameObject crossButton;
        [SerializeField] private GameObject backButton;
        [SerializeField] private GameObject lagacyVersionInstructions;

        public CanvasGroup CanvasGroup;

        /// <summary>
        /// Set by Initialize and read by GetAppIcon to find the icon for the current bundle id.
        /// </summary>
        private List<AppIcon> icons;

        private const string TableReference = "RalvaniaFamily";

        public event Action OnClose;
        public event Action OnBack;
        public event Action OnLogin;
        public event Action OnReinstallInstructions;
        public event Action OnContactSupport;

        private static string Localize(string key)
        {
            return LocalizationSettings.StringDatabase.GetLocalizedString(TableReference, key);
        }

        /// <summary>
        /// Formatting overload: reads the entry from the table and fills its placeholders with
        /// args; because of the null-conditional call, a missing key yields null text.
        /// </summary>
        private static string Localize(string key, params object[] args)
        {
            return LocalizationSettings
                .StringDatabase
                .GetTable(TableReference).GetEntry(key)?.GetLocalizedString(args);
        }

        public void Initialize(List<AppIcon> icons, bool showCrossButton, string bundleId)
        {
            this.icons = icons;
            // Passing true shows only the cross button, false shows only the back button.
            crossButton.SetActive(showCrossButton);
            backButton.SetActive(!showCrossButton);
            LegacyAppsInstallInstructions installInstructions = RalvaniaFamilyManager.Instance.Settings.LegacyAppsInstallInstructions;

            lagacyVersionInstructions.SetActive(installInstructions.ShowInstructionsOnRestorePurchases);
            if (installInstructions.ShowInstructionsOnRestorePurchases)
            {
                // The title takes the legacy app name and the legacy company name as format
                // arguments, in that order.
                alreadyPurchasedLagacyVersionLabel.text = Localize("legacy_apps_instructions_title", installInstructions.LegacyAppName, installInstructions.LegacyCompanyName);

                var lagacyAppIconTexture = Resources.Load<Sprite>(installInstructions.LegacyAppIconResourcePath);
                lagacyAppIcon.sprite = lagacyAppIconTexture;
            }
            ralvaniaAppIcon.sprite = GetAppIcon(bundleId);
            forceUpdateRectTransforms.ForceUpdateOnNextLateUpdate(null);
        }

        /// <summary>
        /// Returns the sprite of the first icon whose bundleId matches; when none matches, First
        /// throws and the catch falls back to the first icon in the list, so the list needs at
        /// least one entry.
        /// </summary>
        private Sprite GetAppIcon(string bundleId)
        {
            try
            {
                var icon = icons.First(x => x.bundleId == bundleId);
                return icon.appIcon;
            }
            catch
            {
                return icons[0].appIcon;
            }
        }

        public void OnCloseButtonClicked()
        {
            OnClose();
        }

        public void OnBackButtonClicked()
        {
            OnBack();
        }

        public void OnLoginClicked()
        {
            OnLogin();
        }

        public void OnReinstallInstructionsClicked()
        {
            OnReinstallInstructions();
        }

        public void OnContactSupportClicked()
        {
            OnContactSupport();
        }
    }
}
