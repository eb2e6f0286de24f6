/*
 * Fills a safebox hint document from the persistent run data set named Safebox. Four direction
 * images alternate between two direction sprites, and four step images show the stored step
 * counts.
 */
using UnityEngine;
using UnityEngine.UI;

public class SafeboxFile : ProceduralFile
{
    public MovementImage FirstMovementImgs;
    public MovementImage SecondMovementImgs;
    public MovementImage ThirdMovementImgs;
    public MovementImage FourthMovementImgs;

    [System.Serializable]
    public struct MovementImage
    {
        public Image Steps;
        public Image Direction;
    }

    [Space]
    public Sprite[] NumberSprites;

    public Sprite[] DirectionSprites;

    public override void GenerateFile()
    {

        SceneController.DataSet dataSet = MasterManager.Scene.GetPersistentRunDataSet("Safebox");

        int firstStep = dataSet.IntValues[0];

        // A stored -1 is read as direction 0; the second direction is always the other of 0 and 1,
        // so the moves alternate first, second, first, second.
        if (firstStep == -1) firstStep = 0;

        int secondStep = firstStep == 0 ? 1 : 0;

        FirstMovementImgs.Direction.sprite = DirectionSprites[firstStep];
        SecondMovementImgs.Direction.sprite = DirectionSprites[secondStep];
        ThirdMovementImgs.Direction.sprite = DirectionSprites[firstStep];
        FourthMovementImgs.Direction.sprite = DirectionSprites[secondStep];

        // Step counts are 1-based; a stored 3 shows NumberSprites[2].
        FirstMovementImgs.Steps.sprite = NumberSprites[dataSet.IntValues[1] - 1];
        SecondMovementImgs.Steps.sprite = NumberSprites[dataSet.IntValues[2] - 1];
        ThirdMovementImgs.Steps.sprite = NumberSprites[dataSet.IntValues[3] - 1];
        FourthMovementImgs.Steps.sprite = NumberSprites[dataSet.IntValues[4] - 1];
    }
}
