using UnityEngine;

namespace FenleZo.Abandoned.Model.Managers
{
    /// <summary>
    /// Hints on or off for the scene's HintControllers, and the colours they pulse between.
    /// </summary>
    public class HintManager : Singleton<HintManager>
    {
        public float highlightBlinkDuration = 1f;
        public Color highlightColorMin = new Color(1f, 1f, 1f, 0f);
        public Color highlightColor = new Color(1f, 1f, 1f, 0.6f);

        public bool IsHintsActive { get; private set; }

        /// <summary>
        /// The hint button's call: switches the hints on, or off again.
        /// </summary>
        public void ToggleHints()
        {
            IsHintsActive = !IsHintsActive;
        }
    }
}
