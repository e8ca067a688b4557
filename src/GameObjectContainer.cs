/*
 * Holds an Inspector-assigned GameObject array for other code to read.
 */
using UnityEngine;

public class GameObjectContainer : MonoBehaviour
{
    public GameObject[] gos;
}
