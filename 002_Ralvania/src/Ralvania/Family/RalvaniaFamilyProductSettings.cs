using System;
using System.Collections.Generic;
using Ralvania.Family.Service;
using UnityEngine;

namespace Ralvania.Family
{
    /// <summary>
    /// This app's settings in the family host: the plans it sells, its free play and what to tell owners of the
    /// older stand-alone app.
    /// </summary>
    [CreateAssetMenu(fileName = "RalvaniaFamilyProductSettings", menuName = "Ralvania/RalvaniaFamilyProductSettings")]
    public class RalvaniaFamilyProductSettings : ScriptableObject
    {
        [SerializeField] List<IapProduct> plans = new List<IapProduct>();
        [SerializeField] FreeplayType freeplayType;
        [SerializeField] LegacyAppsInstallInstructions legacyAppsInstallInstructions = new LegacyAppsInstallInstructions();

        public List<IapProduct> Plans => plans;
        public FreeplayType FreeplayType => freeplayType;
        public LegacyAppsInstallInstructions LegacyAppsInstallInstructions => legacyAppsInstallInstructions;
    }

    public enum FreeplayType
    {
        None,
        AfterIntroFlow
    }

    [Serializable]
    public class LegacyAppsInstallInstructions
    {
        public bool ShowInstructionsOnRestorePurchases;
        public string LegacyAppName;
        public string LegacyCompanyName;
        public string LegacyAppIconResourcePath;
    }

    [Serializable]
    public class AppIcon
    {
        public string bundleId;
        public Sprite appIcon;
    }
}
