/*
 * Runs a dial safe puzzle. SetRandomAnswer picks a first direction and four step counts of 1 to 11
 * and stores them as persistent run data. Each RotateWheel call counts a step and starts a new
 * digit when the direction reverses. OnConfirm checks the entry and opens the safe only if the
 * player also holds CombinationFile; a correct guess without it rerolls the answer.
 * OnStopInteraction plays the cinematic once solved, otherwise resets the dial.
 */
using System.Text;
using System;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;
using Rewired;
using TMPro;
using DG.Tweening;
using MireZo;

public class SafeboxBehaviour : Puzzle
{
    int tries;
    public FileObject CombinationFile;
    public PuzzleInteraction PuzzleInputs;
    public Cinematic Cinematic;
    public Transform HandleTrf, DialTrf;
    float inputDelayTime;
    int currentStep, digitIndex, currentNumber, lastDirection;
    bool solved;
    SafeCombination currentCombination, randomCombination;
    Vector3 defaultDialRotation = new Vector3(90f, 0f, 30f);

    /// <summary>
    /// One dial entry: a starting direction, plus a step count per digit and the dial number
    /// reached at that digit's end.
    /// </summary>
    [Serializable]
    public struct SafeCombination
    {
        public int FirstDirection;
        public int FirstStep;
        public int SecondStep;
        public int ThirdStep;
        public int FourthStep;

        public int FirstNumber;
        public int SecondNumber;
        public int ThirdNumber;
        public int FourthNumber;

        /// <summary>
        /// The first direction must match exactly. Each digit then passes if either its step count
        /// or its dial number equals the stored step. This answer's own number fields are not
        /// consulted.
        /// </summary>
        public bool ValidateAnswer(SafeCombination _combination)
        {
            bool validation = true;
            if (_combination.FirstDirection != FirstDirection)
                validation = false;
            else
            {
                if (_combination.FirstStep != FirstStep && _combination.FirstNumber != FirstStep)
                    validation = false;
                else
                {
                    if (_combination.SecondStep != SecondStep && _combination.SecondNumber != SecondStep)
                        validation = false;
                    else
                    {
                        if (_combination.ThirdStep != ThirdStep && _combination.ThirdNumber != ThirdStep)
                            validation = false;
                        else
                        {
                            if (_combination.FourthStep != FourthStep && _combination.FourthNumber != FourthStep)
                                validation = false;
                            else
                                validation = true;
                        }
                    }
                }
            }

            return validation;
        }
    }


    [Space, Header("Sounds")]
    public AudioObject DialMoveSnd;
    public AudioObject HandleOpenSnd, HandleLockedSnd, DoorOpenSnd;


    /// <summary>
    /// Index 0 is the dial click, 1 handle down with vibration, 2 handle locked with vibration, and
    /// 3 the door opening; other values play nothing.
    /// </summary>
    public void PlaySound(int _index)
    {
        //Dial Moving
        if (_index == 0)
            DialMoveSnd.PlayIgnoringPause(Vector3.zero);

        //Handle Down
        if (_index == 1)
        {
            HandleOpenSnd.PlayIgnoringPause(Vector3.zero);
            MasterManager.InputManager.Vibrate(MasterManager.InputManager.MID_LEVEL_VIBRATION.x, MasterManager.InputManager.MID_LEVEL_VIBRATION.y, 0.2f, 0.2f, true);
        }

        //Handle Up, the code is wrong
        if (_index == 2)
        {
            HandleLockedSnd.PlayIgnoringPause(Vector3.zero);
            MasterManager.InputManager.Vibrate(MasterManager.InputManager.MID_LEVEL_VIBRATION.x, MasterManager.InputManager.MID_LEVEL_VIBRATION.y, 0.2f, 0.2f, true);
        }

        //Safebox Open
        if (_index == 3)
            DoorOpenSnd.PlayIgnoringPause(Vector3.zero);
    }

    void ResetCurrentDigit()
    {
        currentStep = 0;
        digitIndex = 0;
        // Zero means no turn yet, so the next RotateWheel records FirstDirection.
        lastDirection = 0;
        currentNumber = 0;

        currentCombination = new SafeCombination();
    }

    void ResetWheelRotation()
    {
        ResetCurrentDigit();
        DialTrf.localEulerAngles = defaultDialRotation;
    }

    public void OnStartInteraction() => ResetWheelRotation();

    public void OnStopInteraction()
    {
        if (!solved)
        {
            ResetWheelRotation();
            return;
        }

        Cinematic.StartCinematic();
        MasterManager.Scene.CurrentRoom.OnPuzzleSolve?.Invoke();
    }

    public void RotateWheel(bool _right)
    {
        // Each turn sets the delay to 1 and tweens it to 0 over 0.1 seconds, so turns closer
        // together than that are dropped.
        if (inputDelayTime > 0f)
            return;

        currentStep++;
        int direction = _right ? 1 : -1;

        //Digit Number
        if(!_right)
        {
            // Left counts up and right counts down, wrapping over 12 positions; from 0, one right
            // turn gives 11.
            currentNumber++;
            if (currentNumber > 11)
                currentNumber = 0;
        }
        else
        {
            currentNumber--;
            if (currentNumber < 0)
                currentNumber = 11;
        }

        //Null direction, is the first wheel movement
        if (lastDirection == 0)
        {
            currentCombination.FirstDirection = direction;
            lastDirection = direction;
        }

        //Jump to the next digit
        if(lastDirection != direction)
        {
            currentStep = 1; //Reset the digit steps
            digitIndex++;
        }

        //Create the combination
        if(digitIndex == 0)
        {
            currentCombination.FirstStep = currentStep;
            currentCombination.FirstNumber = currentNumber;
        }
        if (digitIndex == 1)
        {
            currentCombination.SecondStep = currentStep;
            currentCombination.SecondNumber = currentNumber;
        }
        if (digitIndex == 2)
        {
            currentCombination.ThirdStep = currentStep;
            currentCombination.ThirdNumber = currentNumber;
        }
        if (digitIndex == 3)
        {
            currentCombination.FourthStep = currentStep;
            currentCombination.FourthNumber = currentNumber;
        }


        PlaySound(0);
        lastDirection = direction;

        // Each click turns the dial 30 degrees, so twelve clicks make a full turn, matching the 12
        // dial numbers.
        float value = _right ? -30 : 30;
        DOTween.Kill(DialTrf);
        DialTrf.DOBlendableLocalRotateBy(new Vector3(0f,value, 0f), 0.1f).SetEase(Ease.OutCubic).SetUpdate(true).SetId(DialTrf);

        inputDelayTime = 1f;
        DOTween.To(() => inputDelayTime, (x) => inputDelayTime = x, 0f, 0.1f).SetUpdate(true).SetId(this).SetEase(Ease.Linear);
    }

    public void OnConfirm()
    {
        solved = randomCombination.ValidateAnswer(currentCombination);

        bool isOwned = MasterManager.Scene.Player.Files.Contains(CombinationFile);

        //Change the combination random
        if(solved && !isOwned)
        {
            SetRandomAnswer();
            solved = false;
        }

        //Exit and open
        if (isOwned && solved)
        {
            // Room.Puzzles is raised in OnRoomSpawn and lowered here; at zero or below, the map
            // cell's interaction is turned off.
            Room.Puzzles--;
            if (Room.Puzzles <= 0)
                MasterManager.Scene.CurrentRoom.MapCell.ToggleInteraction(false);

            PuzzleInputs.ExitPuzzle(false);
        }
        else
        {
            //Exit
            if(!isOwned)
                tries++;

            PlaySound(2);
            inputDelayTime = 1f;
            DOTween.To(() => inputDelayTime, (x) => inputDelayTime = x, 0f, 0.8f).SetUpdate(true).SetId(this).SetEase(Ease.Linear).OnComplete(() =>
            {
                PuzzleInputs.ExitPuzzle(false);
                CheckTries();
            });

            //Handle Rotation
            HandleTrf.DOLocalRotate(new Vector3(90f, 0f, 115f), 0.3f).SetUpdate(true).SetEase(Ease.OutBack).SetLoops(2, LoopType.Yoyo);
        }
    }

    void CheckTries()
    {
        if (tries >= 1)
            MasterManager.Scene.Player.ShowDialog(MasterManager.LocalizationManager.GetString("Puzzle_PuzzleMaxTriesReached"), TextAlignmentOptions.TopLeft);
    }

    public override void SetRandomAnswer()
    {
        randomCombination = new SafeCombination();
        randomCombination.FirstDirection = MathTools.RandomBool ? -1 : 1;
        // Random.Range with ints excludes the upper bound, so each step is 1 to 11.
        randomCombination.FirstStep = UnityEngine.Random.Range(1, 12);
        randomCombination.SecondStep = UnityEngine.Random.Range(1, 12);
        randomCombination.ThirdStep = UnityEngine.Random.Range(1, 12);
        randomCombination.FourthStep = UnityEngine.Random.Range(1, 12);

        var newDataSet = new SceneController.DataSet();
        newDataSet.SetInts(new int[] { randomCombination.FirstDirection, randomCombination.FirstStep, randomCombination.SecondStep, randomCombination.ThirdStep, randomCombination.FourthStep });
        MasterManager.Scene.AddPersistentRunDataSet("Safebox", newDataSet);
    }

    public override void OnRoomEnabled()
    {

    }

    public override void OnRoomDisabled()
    {

    }

    public override void OnRoomSpawn()
    {
        Room.Puzzles++;
    }

    public override void OnRoomLoad()
    {
    }
}
