using UnityEngine;


namespace UnityEngine.UI.Extensions {

    /// <summary>
    /// Base for stacked menus. Each menu defines its own back-key behaviour.
    /// </summary>
    public abstract class Menu : MonoBehaviour {

        /// <summary>
        /// Destroy the Game Object when menu is closed (reduces memory usage)
        /// </summary>
        [Tooltip("Destroy the Game Object when menu is closed (reduces memory usage)")]
        public bool DestroyWhenClosed = true;

        /// <summary>
        /// Disable menus that are under this one in the stack
        /// </summary>
        [Tooltip("Disable menus that are under this one in the stack")]
        public bool DisableMenusUnderneath = true;

        public abstract void OnBackPressed();

    }
}
