/*
 * Each frame, writes this object's world position into the fog plane material's _Position, and
 * reads back the shader's _FogRadius on request.
 */
using UnityEngine;

public class FogOfWarController : UnityEngine.MonoBehaviour
{
    public UnityEngine.Transform FogOfWarPlane;

    private void Update()
    {
        FogOfWarPlane.GetComponent<UnityEngine.Renderer>().material.SetVector("_Position", transform.position);
    }

    public float GetRadius()
    {
        return FogOfWarPlane.GetComponent<UnityEngine.Renderer>().material.GetFloat("_FogRadius");
    }

    void FixedUpdate()
    {

    }
}
