/*
 * JustTest exposes a static event that Trigger raises only when it has subscribers. Test stores a
 * handler in its own event at Start and, on every frame that Space is held, creates an empty
 * GameObject.
 */
using UnityEngine;
using System.Collections.Generic;
using CalviNor;

public class JustTest
{
	public delegate void UpdateHandler();
	public static event UpdateHandler JustUpdate;

	public static void Trigger()
	{
		if (JustUpdate != null)
		{
			JustUpdate();
		}
	}
}

public class Test : MonoBehaviour
{
    Dictionary<int, int> justTest = new Dictionary<int, int>();

	event JustTest.UpdateHandler tryonly;

	// Use this for initialization
	void Start ()
	{
		tryonly = new JustTest.UpdateHandler (JustTesting);
	}

	// Update is called once per frame
	void Update ()
	{
		if(Input.GetKey(KeyCode.Space)) {
			// Each empty object is destroyed 0.1 seconds later, so holding Space keeps several
			// alive at once.
			Destroy(new GameObject(), .1f);
		}
	}

	void JustTesting()
	{
		Debug.Log ("Oiiiiiiiii");
	}
}
