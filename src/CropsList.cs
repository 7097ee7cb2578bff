/*
 * Holds an array of Crops components assigned on a scene object.
 */
using UnityEngine;

public class CropsList : MonoBehaviour
{
    public Crops[] cropsList;
}
