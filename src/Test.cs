/*
 * Test hook for UI controls. Change parses the input field as an integer and sets growthCycle on
 * every Crops under the first child of each EMPTY ground, and HarvestChange stores a toggle value
 * in isDouble.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using LitJson;
public class Test : MonoBehaviour
{
    public InputField input;
    public bool isDouble;
    public void Change()
    {
        for(int i = 0; i < GameManager.Instance.groundList.Length;i++)
        {
            if(GameManager.Instance.groundList[i].GetComponent<Ground>().groundState==GroundState.EMPTY)
            {
                foreach(Transform child in GameManager.Instance.groundList[i].transform.GetChild(0))
                {
                    // int.Parse throws FormatException on non-numeric text, leaving grounds
                    // changed so far as they are.
                    child.GetComponent<Crops>().growthCycle = int.Parse(input.text);                    
                }
            }
        } 
    }
    public void HarvestChange(bool b)
    {
        isDouble = b;
    }
}
