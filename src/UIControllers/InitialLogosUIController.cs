using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using TMPro;
using Rewired;

namespace UIControllers
{
    /// <summary>
    /// Intro logos screen. The first button press fades in a skip prompt. A press once the prompt
    /// has any alpha sends the main menu event.
    /// </summary>
    public class InitialLogosUIController : UIController
    {
        [SerializeField] IconChanger iconChanger;
        [SerializeField] Image _skipIcon;
        [SerializeField] TextMeshProUGUI _skipText;

        bool _skipping = false;
        float _waitTimer = 0f;

        public override void Start()
        {
            int sum = 0;
            for (int i = 1; i <= 24; i++)
            {
                sum += (int)Mathf.Pow(2, i);
            }

            Debug.LogError(sum);

            Color color = Color.white;
            color.a = 0;

            // The prompt starts fully transparent. SkipInitialLogos treats alpha 0 as "prompt not
            // shown yet".
            _skipIcon.color = color;
            _skipText.color = color;
        }

        public void Update()
        {
            if (ReInput.controllers.GetAnyButtonDown())
            {
                SkipInitialLogos();
            }
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            if (StaticInstance<UIManager>.Instance!=null)
            {
                StaticInstance<UIManager>.Instance.UISubmitDown -= SkipInitialLogos;
            }
        }

        void SkipInitialLogos()
        {
            if (_skipping)
            {
                return;
            }

            if (_skipIcon.color.a==0)
            {
                StartCoroutine(FadeIcons());
                return;
            }

            // Set before the event is sent, so later presses cannot send MainMenu again.
            _skipping = true;
            LoadMainMenu();
        }

        IEnumerator FadeIcons()
        {
            yield return null;
            Color color = Color.white;
            color.a = 0;

            while (_waitTimer<1)
            {
                _waitTimer+=Time.deltaTime;
                // Alpha tracks _waitTimer, so the prompt reaches full opacity after about one
                // second of scaled time.
                color.a = Mathf.Lerp(0, 1, _waitTimer);

                _skipIcon.color = color;
                _skipText.color = color;
                yield return null;
            }

            _skipIcon.color = Color.white;
            _skipText.color = Color.white;
        }

        public void LoadMainMenu()
        {
            StaticInstance<GameManager>.Instance.SendEvent(UIStateMachineEvents.MainMenu);
        }
    }
}
