/*
 * Serializable wrapper over a list of GameObjects that exposes the list, index access and the
 * count, with no sorting of its own.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

[Serializable]
public class SortedList
{
	[SerializeField]
	private List<GameObject> sortedList;
	public SortedList(){
	}

	public List<GameObject> List{
		get{ return sortedList;}
	}

	public GameObject this[int key]
	{
		set { sortedList[key] = value; }
		get { 
			return sortedList[key];
		}
	}

	public int Count{
		get{ return sortedList.Count;}
	}
}
