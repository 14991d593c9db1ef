/*
 * Finish trigger for the dealer race: the local player arriving reports a player win to
 * ShadyDealerStart, and any object tagged AI, which ShadyDealer gives its car, reports a loss.
 */
using UnityEngine;

public class ShadyDealerEnd : MonoBehaviour {

    void Awake()
    {
        transform.Find("Plane").renderer.material.color = Color.blue;
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.yellow;

        if (GetComponent<BoxCollider>())
        {
            Gizmos.matrix = transform.localToWorldMatrix;
            Gizmos.DrawWireCube(GetComponent<BoxCollider>().center, GetComponent<BoxCollider>().size);
        }
    }

    void OnTriggerEnter(Collider collider)
    {
        if (collider.gameObject == GameManager.SP.GetPlayer())
        {
            ShadyDealerStart.SP.RaceFinished(true);
        }
        else if (collider.gameObject.tag == "AI")
        {
            ShadyDealerStart.SP.RaceFinished(false);
        }
    }
}
