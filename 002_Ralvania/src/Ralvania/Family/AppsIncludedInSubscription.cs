/*
 * Asset edited in the Unity editor that holds a list of apps, each with a URI, full and short name
 * and an icon sprite. Fields are serialized privately and exposed only through read-only
 * properties.
 */
using System;
using UnityEngine;

namespace Ralvania.Family
{
    /// <summary>
    /// Adds a Ralvania entry to the editor's Create menu for making instances of this asset.
    /// </summary>
    [CreateAssetMenu(fileName = "AppsIncludedInSubscription", menuName = "Ralvania/AppsIncludedInSubscription", order = 1)]
    public class AppsIncludedInSubscription : ScriptableObject
    {
        [SerializeField] private App[] apps;

        public App[] Apps => apps;

        [Serializable]
        public class App
        {
            [SerializeField] string uri;
            [SerializeField] string appName;
            [SerializeField] string shortName;
            [SerializeField] Sprite icon;

            public string Uri => uri;
            public string AppName => appName;
            public string ShortName => shortName;
            public Sprite Icon => icon;
        }
    }
}
