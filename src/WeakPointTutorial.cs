/*
 * Runs the weak point tutorial and keeps the forced weak point flag set while it is active. Every
 * 0.2 s it finds the weak point under the generator, moves the tap hint onto it and reparents it
 * under this object. WeakPointAttack logs the step and performs the attack.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WeakPointTutorial: MonoBehaviour
{
	[SerializeField]
	protected GameObject tapAnimation;

    WeakPointHandler weakpoint;

	public GameObject TapAnimation{get{return tapAnimation;}}

	private void Start()
	{
		DataCenter.Instance.ActiveForceWeakPoint = true;
        StartCoroutine(DetectWeakPoint());
	}

	IEnumerator DetectWeakPoint()
	{
		while(true)
        {
            yield return new WaitForSeconds(0.2f);

            // Once found, the reference is kept, and the hint follows it on every poll.
            if(weakpoint == null)
            {
                weakpoint = WeakPointGenerator.Instance.gameObject.GetComponentInChildren<WeakPointHandler>();
            }
            
            if(weakpoint != null)
            {
                if(tapAnimation.activeSelf == false)
                {
                    tapAnimation.SetActive(true);
                }
                
                tapAnimation.transform.position = weakpoint.transform.position;

                // Sibling index 1 places it after the first child, so the UI draws it above that
                // child.
                weakpoint.transform.SetParent(transform);
                weakpoint.transform.SetSiblingIndex(1);
            }
            
        }
	}

	public void WeakPointAttack()
	{
		GameAnalyticsManager.Instance.LogFirstSession("FirstSession:Tutorial:Weak Point");
		ActionController.Instance.TapAttack(AttackType.WeakPoint, true);
	}

	private void OnDisable()
	{
		DataCenter.Instance.ActiveForceWeakPoint = false;
	}
}
