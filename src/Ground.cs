/*
 * Tags a plot object with a GroundState, either EMPTY or SHENGCHANG.
 */
using UnityEngine;

public class Ground : MonoBehaviour
{
    public GroundState groundState;
}

public enum GroundState
{
    EMPTY,
    SHENGCHANG
};
