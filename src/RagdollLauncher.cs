using UnityEngine;

public class RagdollLauncher : MonoBehaviour
{
    public bool m_requestRagdoll;

    void Update()
    {
        // The character goes limp: the animator lets go and physics takes the body parts.
        if (m_requestRagdoll)
        {
            m_requestRagdoll = false;
            GetComponentInChildren<Animator>().enabled = false;
            foreach (var rb in GetComponentsInChildren<Rigidbody>())
                rb.isKinematic = false;
        }
    }
}
