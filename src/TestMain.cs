/*
 * Test harness: Start logs the screen positions of testObject's corners, OnGUI buttons build and
 * print a Bingo board, Run lowers a value under a lock, and Test round-trips a board through JSON.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using FrameWork.Stage;
using FrameWork;
using CalviNor;

public class TestMain : MonoBehaviour
{
    int count = 0;
    
    [SerializeField]
    RectTransform testObject;
    
    protected Queue<string> logQueue = new Queue<string>();
    private object thisLock = new object();
    double initValue = 100;
    
    System.Random random = new System.Random();
    
    Bingo board;

    string input = string.Empty;

    // Use this for initialization
    void Start ()
    {
        Vector3[] corners = new Vector3[4];
        // GetWorldCorners fills the array in the order bottom-left, top-left, top-right,
        // bottom-right, and each corner is projected through Camera.main.
        testObject.GetWorldCorners(corners);

        foreach (var corner in corners)
        {
            Debug.Log( RectTransformUtility.WorldToScreenPoint(Camera.main, corner).ToString() );
        }
    }

    public void Run()
    {
        // This will prevent race conditions between
        // the two threads.
        lock (this.thisLock)
        {
            // Subtracts a random amount between 0 and 10, clamped at 0. For example, 100 minus 7.3
            // queues "Value: 92.7", and once the value is 3, a draw of 5 leaves 0.
            this.initValue = this.initValue - (this.random.NextDouble() * 10);
            if (this.initValue < 0)
            {
                this.initValue = 0;
            }

            this.logQueue.Enqueue("Value: " + this.initValue);
        }
    }

    void Test()
    {
        var original = new Bingo(5, 1, 100);
        original.PrintBoard();
        var json = original.ToString();
        Debug.Log(original.ToString());

        // Deserializes the ToString output, so the copy is only correct if ToString emits JSON
        // that Bingo can be built from.
        var copy = Newtonsoft.Json.JsonConvert.DeserializeObject<Bingo>(json);
        copy.PrintBoard();
    }

    void OnGUI()
    {
        if (GUI.Button(new Rect(0, 0, 100, 50), "Init"))
        {
            // Each click replaces the previous board with a new Bingo(5, 1, 100).
            board = new Bingo(5, 1, 100);
        }

		if (GUI.Button(new Rect(0, 50, 100, 50), "Print"))
		{
			// board stays null until Init has run, so there is nothing to print before it.
			if (board != null)
				board.PrintBoard();
		}

		input = GUI.TextField(new Rect(0, 100, 200, 50), input);

		if (GUI.Button(new Rect(0, 200, 100, 100), "Bingo"))
		{
			int number = -1;
			// Text that is not a valid int leaves number at 0, because TryParse overwrites the -1.
			if(int.TryParse(input, out number))
			{
			}
		}
    }
}
