/*
 * Painting-button puzzle: SetRandomAnswer picks two distinct painting indices and stores them as
 * "Gallery" run data, and ButtonPressed collects presses in pairs and checks each pair against
 * them. A correct pair solves the puzzle only when the player holds clockFile. Without it, a
 * correct pair draws the answer again, and every pair shows the max-tries dialog. On solve, the
 * room's puzzle count drops and the cinematic starts; otherwise both pressed buttons are reset.
 */
using MireZo;
using System.Collections.Generic;
using UnityEngine;

public class PuzzleGallery : Puzzle
{
    [System.Serializable]
    public class PaintingButton
    {
        public InteractableObject Interaction;
        public Renderer Rndr;
        public ObjectMover Mover;
        public MultiAudioSource AS;
    }
    
    [System.Serializable]
    public struct Solution
    {
        public int a, b;
        /// <summary>
        /// Order-free match: for a=3, b=7, both (3,7) and (7,3) pass, since each pressed index only
        /// has to equal one of the two.
        /// </summary>
        public bool ValidateAnswer(Solution _combination)
        {
            bool isA = false;
            bool isB = false;

            if (_combination.a == a || _combination.a == b)
                isA = true;

            if (_combination.b == a || _combination.b == b)
                isB = true;

            return isA && isB;
        }
    }

    public FileObject clockFile;
    int tries;
    Solution solution;
    Solution currentSolution;
    int currentSolutionIndex = 0;
    int aIndex = -1;
    int bIndex = -1;
    
    public Material ButtonMat;
    public AudioClip ButtonReleased;
    [Space]
    public Cinematic Cinematic;
    [Space]
    public PaintingButton[] Buttons;
    bool solved;
    

    public override void SetRandomAnswer()
    {
        solution = new Solution();
        List<int> possibleValues = new List<int>();
        // Index 5 is left out of the draw, and SolvePuzzle likewise skips button 5 when disabling.
        possibleValues.AddRange(new int[] { 0, 1, 2, 3, 4, 6, 7, 8, 9, 10, 11 });

        int i = Random.Range(0, possibleValues.Count);
        solution.a = possibleValues[i];
        // Removing the first pick before the second draw makes a and b differ.
        possibleValues.RemoveAt(i);
        int l = Random.Range(0, possibleValues.Count);
        solution.b = possibleValues[l];
        possibleValues.RemoveAt(l);

        SceneController.DataSet values = new SceneController.DataSet();
        values.SetInts(new int[]
            {
                solution.a,
                solution.b
            });
        MasterManager.Scene.AddPersistentRunDataSet("Gallery", values);
    }

    public void ButtonPressed(int _index)
    {
        // The first press of a pair is only recorded; the check waits for the second.
        if (currentSolutionIndex == 0)
        {
            currentSolution.a = _index;
            aIndex = _index;
            currentSolutionIndex++;
            return;
        }
        
        bool hasClock = MasterManager.Scene.Player.Files.Contains(clockFile);

        // The second press completes the pair and rewinds currentSolutionIndex, so the next press
        // starts a new pair.
        currentSolution.b = _index;
        currentSolutionIndex = 0;

        bIndex = _index;

        // Without the clock file a correct pair doesn't solve; the answer is drawn again and
        // stored again.
        if (solution.ValidateAnswer(currentSolution))
        {
            if (hasClock)
                solved = true;
            else
                SetRandomAnswer();
        }

        if (!hasClock)
        {
            tries++;
            if (tries >= 1)
                MasterManager.Scene.Player.ShowDelayedDialog(MasterManager.LocalizationManager.GetString("Puzzle_PuzzleMaxTriesReached", false, false), 0.5f);
        }


        // Runs for every pair; unsolved pairs go to ResetButtons, which re-enables the two pressed
        // paintings.
        SolvePuzzle();
    }

    void SolvePuzzle()
    {
        if (!solved)
        {
            ResetButtons();
            return;
        }

        // Balances the increment from OnRoomSpawn; once no puzzle is left, the room's map cell
        // stops being interactable.
        Room.Puzzles--;
        
        if (Room.Puzzles <= 0)
            MasterManager.Scene.CurrentRoom.MapCell.ToggleInteraction(false);

        for (int b = 0; b < Buttons.Length; b++)
        {
            if (b != 5)
                DisableButton(Buttons[b]);
        }

        Cinematic.StartCinematic();
    }

    PaintingButton GetCurrentButtonByIndex(int _index) => Buttons[_index];

    void ResetButtons()
    {
        // After solving, pressed buttons stay down.
        if (solved) return;

        // -1 marks a slot with no pressed button, so it is skipped.
        if (aIndex > -1)
            ResetButton(GetCurrentButtonByIndex(aIndex));

        if (bIndex > -1)
            ResetButton(GetCurrentButtonByIndex(bIndex));
        
        aIndex = -1;
        bIndex = -1;
        currentSolutionIndex = 0;
    }

    void ResetButton(PaintingButton _btn)
    {
        _btn.Rndr.sharedMaterial = ButtonMat;
        _btn.Mover.LocalMoveY(-0.00055835f);
        _btn.AS.PlayOverride(ButtonReleased);
        _btn.Interaction.Active = true;
        MasterManager.InputManager.Vibrate(MasterManager.InputManager.LOW_LEVEL_VIBRATION.x, MasterManager.InputManager.LOW_LEVEL_VIBRATION.y, 0.2f, 0.2f);
    }
    void DisableButton(PaintingButton _btn) => _btn.Interaction.Active = false;

    public override void OnRoomEnabled() { }

    /// <summary>
    /// Leaving the room releases any half-entered pair.
    /// </summary>
    public override void OnRoomDisabled() =>  ResetButtons();

    public override void OnRoomSpawn() => Room.Puzzles++;

    public override void OnRoomLoad() { }
}
