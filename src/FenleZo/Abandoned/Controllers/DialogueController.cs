/*
 * Runs one scripted dialogue from a dialog asset when a condition value becomes 1. Update polls
 * the condition until OpenDialogue shows the screen and wires its button to NextPhrase. Each click
 * advances one phrase, which AddPhraseDelay adds after a short delay. Past the last phrase it sets
 * dialogueFinished to 1. CloseDialogue then waits, hides the screen, unhooks the button and resets
 * the condition so the dialogue can open again.
 */
using System.Collections;
using Abandoned;
using Abandoned.Cola;
using Abandoned.Cola.Components;
using Abandoned.Ta3;
using SmartLocalization;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace FenleZo.Abandoned.Controllers
{
    public class DialogueController : MonoBehaviour
    {
        [Header("General")]
        public AbstractValue condition;

        public AbstractValue dialogueFinished;
        
        [Header("Dialog")]
        public LilitDialog dialogue;

        public float dialogueCloseDelay = 2f;

        public bool closeOnStart = true;

        [Header("UI")]
        public GameObject dialogueScreen;

        public GameObject phrasesContainer;

        public GameObject phraseLilitPrefab;

        public GameObject phrasePlayerPrefab;

        public Scrollbar phrasesScrollBar;

        [Header("Audio")]
        public SoundPlay dialoguePhraseLilit;

        public SoundPlay dialoguePhraseHero;

        public SoundPlay dialogueStart;

        public SoundPlay dialogueEnd;

        public float nextPhraseDelay = 0.25f;
        
        private ContentSizeFitter phrasesContainerFitter;

        /// <summary>
        /// Stays true from opening until CloseDialogue finishes, so a condition still at 1 cannot
        /// reopen it mid-dialogue.
        /// </summary>
        private bool isOpened;

        /// <summary>
        /// Index of the last phrase shown; -1 before the first.
        /// </summary>
        private int phraseId;

        private bool isDialogueActive;

        /// <summary>
        /// Set while a phrase is waiting to appear, so clicks in that window are ignored instead of
        /// queuing phrases.
        /// </summary>
        private bool phraseAddingActive;
     
        void Start()
        {
            phrasesContainerFitter = phrasesContainer.transform.GetComponent<ContentSizeFitter>();
            
            if (closeOnStart)
            {
                // Hides the screen after dialogueCloseDelay and resets the condition to 0 on
                // startup.
                StartCoroutine(CloseDialogue());
            }
        }

        private void Update()
        {
            CheckDislogueCondition();
        }

        private void CheckDislogueCondition()
        {
            if (isOpened)
            {
                return;
            }

            if (condition.Value == 1)
            {
                OpenDialogue();
            }
        }

        private void OpenDialogue()
        {
            isOpened = true;
            isDialogueActive = true;
            ClearPhrases();
            // Starts at -1 so the NextPhrase call below lands on phrase 0.
            phraseId = -1;
            dialogueScreen.SetActive(true);
            dialogueScreen.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(NextPhrase);
            if (dialogueStart)
            {
                dialogueStart.ForcePlay();
            }
            NextPhrase();
        }
        
        IEnumerator CloseDialogue()
        {
            yield return new WaitForSeconds(dialogueCloseDelay);
            // Resetting the condition keeps the dialogue from opening again on the very next
            // Update once isOpened is cleared.
            condition.Value = 0;
            isOpened = false;
            dialogueScreen.SetActive(false);
            dialogueScreen.GetComponent<UnityEngine.UI.Button>().onClick.RemoveListener(NextPhrase);
            if(dialogueEnd){
                dialogueEnd.ForcePlay();
            }
        }

        private void ClearPhrases()
        {
            // Children are destroyed at end of frame, after this loop has finished.
            foreach (Transform child in phrasesContainer.transform) {
                Destroy(child.gameObject);
            }
        }

        private void AddPhrase(bool ownerLilit, string text)
        {
            if (ownerLilit)
            {
                if (dialoguePhraseLilit)
                {
                    dialoguePhraseLilit.ForcePlay();
                }
            }
            else
            {
                if (dialoguePhraseHero)
                {
                    dialoguePhraseHero.ForcePlay();
                }
            }

            var phrase = Instantiate(ownerLilit ? phraseLilitPrefab : phrasePlayerPrefab, phrasesContainer.transform);
            var phraseText = phrase.GetComponent<TextMeshProUGUI>();
            // Phrase text is a localization key, resolved through LanguageManager.
            phraseText.text = LanguageManager.Instance.GetTextValue(text);
            // An empty copy of the same prefab follows each phrase to leave a blank gap.
            var spacer = Instantiate(ownerLilit ? phraseLilitPrefab : phrasePlayerPrefab, phrasesContainer.transform);
            var spacerText = spacer.GetComponent<TextMeshProUGUI>();
            spacerText.text = string.Empty;
        }

        private void NextPhrase()
        {
            // Runs on every click, even ignored ones, so the scroll position resets each time.
            phrasesScrollBar.value = 0;

            if (phraseAddingActive || !isDialogueActive)
            {
                return;
            }
            
            phraseId++;
            if (phraseId >= dialogue.phrases.Length)
            {
                // Steps back to the last valid index. Later clicks are then blocked by
                // isDialogueActive.
                phraseId--;
                isDialogueActive = false;
                dialogueFinished.Value = 1;
                StartCoroutine(CloseDialogue());
                return;
            }

            StartCoroutine(AddPhraseDelay(dialogue.phrases[phraseId].ownerLilit,
                dialogue.phrases[phraseId].text, nextPhraseDelay));
        }

        IEnumerator AddPhraseDelay(bool ownerLilit, string text, float delay)
        {
            phraseAddingActive = true;
            
            yield return new WaitForSeconds(delay);

            AddPhrase(ownerLilit, text);

            // Waiting a frame lets the new children exist in the layout before it is refit.
            yield return new WaitForEndOfFrame();

            // Switching the fitter off and back on makes it recompute the container's height for
            // the added phrase.
            phrasesContainerFitter.verticalFit = ContentSizeFitter.FitMode.Unconstrained;

            phrasesContainerFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;

            phraseAddingActive = false;
        }
    }
}
