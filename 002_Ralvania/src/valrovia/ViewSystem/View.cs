using UnityEngine;

namespace valrovia.ViewSystem
{
    /// <summary>
    /// A piece of UI that is shown or hidden as a whole.
    /// </summary>
    public class View : MonoBehaviour
    {
        public bool Visible
        {
            get => gameObject.activeSelf;
            set => gameObject.SetActive(value);
        }
    }
}
