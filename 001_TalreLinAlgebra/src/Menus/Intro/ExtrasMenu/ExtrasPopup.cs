/*
 * Opens and closes the extras popup and holds the static state that its buttons read. Awake keeps
 * the first instance as m_Instance and loads the two button materials into static fields used by
 * BT_PopupExtras. Start hides the popup, shows the open button, and collects every BT_PopupExtras
 * under m_ButtonsGao, inactive ones included, hiding each of them. Show switches the colliders,
 * the m_IsOpen flag, the popup object, the close-button renderer and the content buttons together.
 * ReComputeText wraps text at spaces.
 */
using UnityEngine;
using TalreLin.Algebra.App;
using TalreLin.Algebra.Utilities;
using TalreLin.Algebra.Localization;

namespace TalreLin.Algebra.Menus.Intro.ExtrasMenu {
    public class ExtrasPopup : MonoBehaviour {
        private string m_KeyTitle = "Intro.Extras";
        public GameObject m_BtOpenPopup;
        public GameObject m_ColliderBlockInput;
        public GameObject m_BtCloseRender;
        public GameObject m_ButtonsGao;

        /// <summary>
        /// Each button reads this flag and only handles clicks while it is true.
        /// </summary>
        public static bool m_IsOpen = false;
        private BT_PopupExtras[] m_AButtons;

        // static singleton reference
        public static ExtrasPopup m_Instance;
        // materials for unlock state (unlocked/locked)
        public static Material m_MatBtUnlocked;
        public static Material m_MatBtLocked;

        void Awake() {
            // Only the first instance is kept. Later instances still reload the shared materials.
            if (m_Instance == null) {
                m_Instance = this;
            }
            m_MatBtUnlocked = Resources.Load<Material>("Images/MenuExtras/ExtrasPopUpBt");
            m_MatBtLocked = Resources.Load<Material>("Images/MenuExtras/ExtrasPopUpBtLocked");
        }

        public bool IsOpened {
            // This follows the object's active state, which can differ from m_IsOpen because a
            // button click clears only the flag.
            get { return gameObject.activeSelf; }
        }

        public void Show(bool _Show) {
            // While the popup is shown, the open button stops taking hits and the blocking
            // collider is turned on.
            m_BtOpenPopup.GetComponent<Collider>().enabled = !_Show;
            m_ColliderBlockInput.GetComponent<Collider>().enabled = _Show;
            m_IsOpen = _Show;

            gameObject.SetActive(_Show);
            m_BtCloseRender.GetComponent<Renderer>().enabled = _Show;
            ShowContentButtons(_Show);
        }

        public void UpdateBtUnlockState() {
            // m_AButtons is filled in Start, so this and ShowContentButtons depend on Start having
            // run.
            foreach (BT_PopupExtras _Button in m_AButtons) {
                _Button.UpdateUnlockState();
            }
        }

        private void ShowContentButtons(bool _Show) {
            foreach (BT_PopupExtras _Button in m_AButtons) {
                _Button.gameObject.SetActive(_Show);
            }
        }

        void Start() {
            gameObject.SetActive(false);
            m_BtOpenPopup.SetActive(true);
            // Passing true includes inactive children, so buttons that start hidden are collected
            // too.
            m_AButtons = m_ButtonsGao.GetComponentsInChildren<BT_PopupExtras>(true);
            foreach (BT_PopupExtras _PopupButton in m_AButtons) {
                _PopupButton.gameObject.SetActive(false);
            }
        }


        // returns the text with a line break at the first space found once _maxChar characters have been written on the line.
        public string ReComputeText(string _source, int _maxChar) {
            int nbchar = 0;
            string destination = "";
            bool wordbreak = false;

            // For example, with "ab cd ef" and a limit of 2, the count reaches 2 at "b", and the
            // next space is appended followed by a newline, giving "ab \ncd \nef". A word longer
            // than the limit is never split, and an empty source returns "".
            for (int i = 0; i < _source.Length; i++) {
                destination += _source[i].ToString();
                nbchar++;
                if (nbchar >= _maxChar && !wordbreak) {
                    wordbreak = true;
                }
                if (wordbreak && _source[i] == ' ') {
                    nbchar = 0;
                    destination += "\n";
                    wordbreak = false;
                }
            }

            return destination;
        }

        void Update() {
            DebugManager.Update();
        }


    }
}
