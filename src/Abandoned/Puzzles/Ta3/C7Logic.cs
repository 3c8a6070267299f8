/*
 * Runs a scripted dialogue contest. StartDialog resets the shared Cola values, waits, and hands
 * control to NextPhrase. NextPhrase either posts the next phrase after a delay or shows a
 * two-option question. Choosing an option posts the player's line and, if present, the answer, and
 * counts a win when the question is marked isWin. A question can also start a loop dialog that
 * plays before the main script resumes. When the main phrases run out, reaching winCount plays the
 * lose dialog and sets the win values; otherwise the death screen and deathTransition follow.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FenleZo;
using SmartLocalization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Abandoned.Puzzles.Ta3
{
    public class C7Logic : MonoBehaviour
    {
        [Header("Dialog")]
        public Abandoned.Ta3.LilitDialog lilitDialog;
        public Abandoned.Ta3.LilitDialog lilitLoseDialog;
        public Cola.AbstractValue isLocationStarted;
        public Cola.AbstractValue puzzleOpen;
        public Cola.AbstractValue puzzlePlayerWin;
        public Cola.AbstractValue puzzlePlayerWinRound;
        public Cola.AbstractValue puzzleLilitWin;

        [Header("UI")]
        public GameObject dialogScreen;
        public GameObject questionsGroup;
        public TextMeshProUGUI question1;
        public TextMeshProUGUI question2;
        public GameObject phrasesContainer;
        public GameObject phraseLilitPrefab;
        public GameObject phrasePlayerPrefab;
        public Scrollbar phrasesScrollBar;
        public GameObject disableLayer;
        public CursorHandlerUI clickToContinue;

        [Header("Audio")]
        public Cola.Components.SoundPlay dialoguePhraseLilit;
        public Cola.Components.SoundPlay dialoguePhraseHero;
        public Cola.Components.SoundPlay dialogueStart;
        public Cola.Components.SoundPlay dialogueWin;
        public Cola.Components.SoundPlay dialogueDeath;
        
        [Header("Death")]
        public GameObject deathScreen;
        public Transition deathTransition;

        /// <summary>
        /// True from StartDialog until the main phrases run out; NextPhrase does nothing while it
        /// is false.
        /// </summary>
        private bool isDialogueActive;
        /// <summary>
        /// Index of the current main phrase. It starts at -1 so the first NextPhrase shows phrase
        /// 0, and it is held on the last index once the script ends.
        /// </summary>
        private int phraseId;
        /// <summary>
        /// Number of AddPhraseDelay coroutines still running; NextPhrase refuses to advance while
        /// any are pending, so calls during a delay are dropped.
        /// </summary>
        private int pendingPhrases;
        private ContentSizeFitter phrasesContainerFitter;

        /// <summary>
        /// The option last chosen, read by CheckResult.
        /// </summary>
        private Abandoned.Ta3.LilitDialog.Question lastQuestion;
        /// <summary>
        /// Non-null while a question's side dialog plays; loopDialogId is its current index.
        /// </summary>
        private Abandoned.Ta3.LilitDialog loopDialog;
        private int loopDialogId;

        private bool isLoseDialogActive = false;
        private int currentWinCount;
        
        public float startLocationDelay = 1f;
        public float startDialogDelay = 2f;
        public float nextPhraseDelay = 0.5f;
        public float puzzleSolvedDelay = 1.5f;

        /// <summary>
        /// IsPuzzleSolved turns true once currentWinCount reaches winCount.
        /// </summary>
        [Header("Win")]
        public int winCount = 3;

        public float deathScreenDuration = 2f;

        void Start()
        {
            phrasesContainerFitter = phrasesContainer.transform.GetComponent<ContentSizeFitter>();

            HideDialog();
            
            deathScreen.SetActive(false);
        }

        private void Update()
        {
        }

        private void OnEnable()
        {
            // Cleared on every enable; StartDialog sets it to 1 after startLocationDelay.
            isLocationStarted.Value = 0;
            
            // A round already won skips the dialogue and only lifts the blocking layer.
            if (puzzlePlayerWin.Value == 1)
            {
                disableLayer.SetActive(false);
            }
            else
            {
                StartCoroutine(StartDialog());
            }
        }

        private bool IsQuestionsActive => questionsGroup.activeSelf;
        
        private void ShowQuestions()
        {
            question1.text = LanguageManager.Instance.GetTextValue(lilitDialog.phrases[phraseId].questions[0].text);
            question2.text = LanguageManager.Instance.GetTextValue(lilitDialog.phrases[phraseId].questions[1].text);
            
            questionsGroup.SetActive(true);

            if (clickToContinue != null)
            {
                clickToContinue.enabled = false;
            }
        }

        private void HideQuestions()
        {
            questionsGroup.SetActive(false);
            
            if (clickToContinue != null)
            {
                clickToContinue.enabled = true;
                clickToContinue.OnPointerEnter(null);
            }
        }
        
        private void AddPhrase(bool ownerLilit, string text)
        {
            if (ownerLilit)
            {
                dialoguePhraseLilit.ForcePlay();
            }
            else
            {
                dialoguePhraseHero.ForcePlay();
            }

            // Phrases stack in the container in the order added; text holds a localization key
            // resolved through LanguageManager.
            GameObject phrase = GameObject.Instantiate(ownerLilit ? phraseLilitPrefab : phrasePlayerPrefab, phrasesContainer.transform);

            TextMeshProUGUI phraseText = phrase.GetComponent<TextMeshProUGUI>();
            phraseText.text = SmartLocalization.LanguageManager.Instance.GetTextValue(text);
        }

        private void ClearPhrases()
        {
            foreach (Transform child in phrasesContainer.transform)
            {
                Destroy(child.gameObject);
            }
        }

        IEnumerator ShowDeathScreen()
        {
            // Shows the death screen for deathScreenDuration, then closes the dialog and triggers
            // deathTransition.
            dialogueDeath.ForcePlay();
            deathScreen.SetActive(true);

            yield return new WaitForSeconds(deathScreenDuration);
            
            HideDialog();
            deathScreen.SetActive(false);
            deathTransition.Interact();
        }

        private void HideDialog()
        {
            // puzzleOpen is cleared together with hiding the screen.
            puzzleOpen.Value = 0;
            dialogScreen.SetActive(false);
        }

        /// <summary>
        /// Also true while isLoseDialogActive is set, which PuzzleFailed sets for the duration of a
        /// loss.
        /// </summary>
        private bool IsPuzzleSolved => currentWinCount >= winCount || isLoseDialogActive;
        
        private IEnumerator StartDialog()
        {
            disableLayer.SetActive(true);
            
            puzzlePlayerWin.Value = 0;
            puzzlePlayerWinRound.Value = 0;
            puzzleLilitWin.Value = 0;
            isLoseDialogActive = false;
            currentWinCount = 0;
            // Replaces the previous round's choice.
            lastQuestion = new Abandoned.Ta3.LilitDialog.Question();

            yield return new WaitForSeconds(startLocationDelay);
            isLocationStarted.Value = 1;
            yield return new WaitForSeconds(startDialogDelay);

            dialogueStart.ForcePlay();
            
            HideQuestions();
            ClearPhrases();
            
            dialogScreen.SetActive(true);
            phraseId = -1;
            isDialogueActive = true;
            NextPhrase();
        }
        
        public void NextPhrase()
        {
            // Resets the scroll position on every call, even when the call then returns early.
            phrasesScrollBar.value = 0;
            
            if (pendingPhrases > 0 || IsQuestionsActive || !isDialogueActive)
            {
                return;
            }

            // Loop dialog first. When its phrases are used up, it is dropped and the same call
            // falls through to the main script.
            if (loopDialog != null)
            {
                loopDialogId++;
                if (loopDialogId >= loopDialog.phrases.Length)
                {
                    loopDialog = null;
                }
                else
                {
                    StartCoroutine(AddPhraseDelay(
                        loopDialog.phrases[loopDialogId].ownerLilit,
                        loopDialog.phrases[loopDialogId].text,
                        nextPhraseDelay
                    ));
                    
                    return;
                }
            }

            if (loopDialog == null)
            {
                // On running out, phraseId steps back so later lookups by phraseId stay in range,
                // and the outcome coroutine is chosen.
                phraseId++;
                if (phraseId >= lilitDialog.phrases.Length)
                {
                    phraseId--;
                    isDialogueActive = false;

                    if (IsPuzzleSolved)
                    {
                        StartCoroutine(PuzzleSolved());
                    }
                    else
                    {
                        StartCoroutine(PuzzleFailed());
                    }
                    
                    return;
                }
            }

            // A plain phrase is posted after nextPhraseDelay. A phrase with questions shows the
            // options instead, and NextPhrase stays blocked until one is chosen.
            if (lilitDialog.phrases[phraseId].questions.Length == 0)
            {
                StartCoroutine(AddPhraseDelay(
                    lilitDialog.phrases[phraseId].ownerLilit,
                    lilitDialog.phrases[phraseId].text,
                    nextPhraseDelay
                ));
            }
            else
            {
                ShowQuestions();
            }
        }

        IEnumerator AddPhraseDelay(bool ownerLilit, string text, float delay, bool checkResult = false)
        {
            // The counter rises before the wait and falls only after the layout pass, keeping
            // NextPhrase blocked until the phrase is sized.
            pendingPhrases++;
            yield return new WaitForSeconds(delay);
            AddPhrase(ownerLilit, text);
            
            yield return new WaitForEndOfFrame();
            // Switching the fit mode away and back marks the fitter dirty, so the container
            // resizes to include the new phrase.
            phrasesContainerFitter.verticalFit = ContentSizeFitter.FitMode.MinSize;
            phrasesContainerFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
            
            pendingPhrases--;

            // Only the last line of a question exchange passes checkResult, so a win counts once
            // that line has been shown.
            if (checkResult)
            {
                CheckResult();
            }
            
            // If the next main phrase is a question, advance without waiting for another call.
            // When a question posts two lines, the first line's call is rejected because the
            // second is still pending.
            if (loopDialog == null && phraseId+1 < lilitDialog.phrases.Length)
            {
                if (lilitDialog.phrases[phraseId + 1].questions.Length > 0)
                {
                    NextPhrase();
                }
            }
        }
        
        public void AskQuestion1()
        {
            // phraseId stays on the question phrase; the next NextPhrase moves past it.
            lastQuestion = lilitDialog.phrases[phraseId].questions[0];
            AskQuestion(lastQuestion);
        }
        
        public void AskQuestion2()
        {
            lastQuestion = lilitDialog.phrases[phraseId].questions[1];
            AskQuestion(lastQuestion);
        }

        void AskQuestion(Abandoned.Ta3.LilitDialog.Question question)
        {
            HideQuestions();
            
            // -1 so the first NextPhrase after this shows the loop's phrase 0.
            if (question.loopDialog != null)
            {
                loopDialog = question.loopDialog;
                loopDialogId = -1;
            }

            // The player's line posts at once and carries the result check when there is no
            // answer. Otherwise the answer posts after three times nextPhraseDelay (1.5 s with the
            // default) and checks the result.
            StartCoroutine(AddPhraseDelay(
                false,
                question.text,
                0f,
                question.answer == String.Empty
            ));
            
            if (question.answer != String.Empty)
            {
                StartCoroutine(AddPhraseDelay(
                    true,
                    question.answer,
                    nextPhraseDelay*3f,
                    true
                ));
            }
        }

        void CheckResult()
        {
            if (lastQuestion.isWin)
            {
                // Each winning choice adds one; puzzlePlayerWinRound stays 1 until StartDialog
                // resets it.
                currentWinCount++;
                puzzlePlayerWinRound.Value = 1;
            }
        }
        
        IEnumerator PuzzleSolved()
        {
            // Each lose-dialog phrase waits for the previous one, with four times nextPhraseDelay
            // before each (2 s with the default).
            foreach (var phrase in lilitLoseDialog.phrases)
            {
                yield return (StartCoroutine(AddPhraseDelay(
                    phrase.ownerLilit,
                    phrase.text,
                    nextPhraseDelay*4f
                )));
            }
            
            dialogueWin.ForcePlay();
            yield return new WaitForSeconds(puzzleSolvedDelay);
            
            puzzleLilitWin.Value = 0;
            puzzlePlayerWin.Value = 1;
            disableLayer.SetActive(false);
            HideDialog();
        }
        
        IEnumerator PuzzleFailed()
        {
            // Set for the duration of the loss sequence and cleared after the death screen has
            // started the transition.
            isLoseDialogActive = true;
            yield return new WaitForSeconds(puzzleSolvedDelay);
            
            puzzleLilitWin.Value = 1;
            puzzlePlayerWin.Value = 0;
            
            isLocationStarted.Value = 0;
            yield return StartCoroutine(ShowDeathScreen());
            
            isLoseDialogActive = false;
        }
    }
}
