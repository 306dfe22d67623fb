/*
 * Deactivates its GameObject Timer seconds after Start, 2 by default.
 */
using UnityEngine;

public class Wait : MonoBehaviour
{
    public float Timer = 2;
    void Start()
    {
        Invoke("Dis", Timer);
    }

    private void Dis()
    {
        gameObject.SetActive(false);
    }
}
