/*
 * The weather over the scene, set by a plan's weather function and shown with the next view.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.GamePlay
{
    /// <summary>
    /// Holds a pending weather value that becomes the shown one only when the next view is applied.
    /// </summary>
    public class GameSceneWeather : MonoBehaviour
    {
        public static GameSceneWeather instance;
        public Text txtWeather;
        public string weather = string.Empty;
        /// <summary>
        /// Set by SetWeather and emptied by StartAdding, so a view with no weather call clears the
        /// weather when it is applied.
        /// </summary>
        string nextWeather = string.Empty;

        void Awake()
        {
            instance = this;
            EnableDisable(false);
        }

        public void EnableDisable(bool value)
        {
            gameObject.SetActive(value);
        }

        public void CustomInit()
        {
            weather = nextWeather = string.Empty;
            txtWeather.text = string.Empty;
        }

        public void StartAdding()
        {
            nextWeather = string.Empty;
        }

        public void SetWeather(ChapterDataResponse.Function function)
        {
            // Only the first parameter is used. No parameters, or a null list, gives empty
            // weather.
            nextWeather = function.parameters != null && function.parameters.Count > 0 ? function.parameters[0] : string.Empty;
        }

        /// <summary>
        /// Only the pending value is cleared. The current weather stays shown until the next apply.
        /// </summary>
        public void CleanForEndOfChapter()
        {
            nextWeather = string.Empty;
        }

        public float Anim_ApplyNewSceneView()
        {
            // Copies the pending value even when it is empty, so each apply sets the weather anew.
            weather = nextWeather;
            txtWeather.text = weather;
            return 0f;
        }
    }
}
