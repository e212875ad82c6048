/*
 * Runs Information.SetTexture as a coroutine; the stub finishes it before returning.
 */
using UnityEngine;

namespace VRKeys
{
    public class Browser : MonoBehaviour
    {
        public GameObject browserCube;

        public void SetTextureOnCube(object[] parms)
        {
            StartCoroutine(Information.SetTexture(parms));
        }
    }
}
