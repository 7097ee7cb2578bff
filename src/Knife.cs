/*
 * Harvests crops on trigger contact: a Crops collider entering in the Finish state is set back to
 * Start and plays its harvest effect, and Awake loads the first clip of cropsSoundList when one
 * exists.
 */
using UnityEngine;

public class Knife : MonoBehaviour
{
    public AudioClip[] cropsSoundList;
    public AudioSource cropSound;
    public string sname;

    void Awake()
    {
        cropSound = GetComponent<AudioSource>();
        if (cropsSoundList != null && cropsSoundList.Length > 0)
        {
            cropSound.clip = cropsSoundList[0];
        }
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.GetComponent<Crops>() && collision.GetComponent<Crops>().state == State.Finish)
        {
            collision.GetComponent<Crops>().state = State.Start;
            collision.GetComponent<Crops>().PlayHarvestEffect();


        }
    }

}
