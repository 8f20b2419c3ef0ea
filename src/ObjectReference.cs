/*
 * A component with no members, usable only as something to attach or look up.
 */
using UnityEngine;

public class ObjectReference : MonoBehaviour
{
}
