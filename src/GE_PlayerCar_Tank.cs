/*
 * Each frame, the player tank scrolls its tread textures by speed, bursts its cannon particles
 * near whole thousands of distance, and swings its turret toward the direction of motion. The base
 * Update runs first, and then the tank's own steps follow.
 */
using UnityEngine;

public class GE_PlayerCar_Tank : GE_PlayerCar
{
    public MeshRenderer[] treadRenderers;
    public ParticleSystem[] particleSystems;

    private float _treadOffset = 0f;
    public bool _turretIndependent = true;
    public GameObject _turretObject = null;
    public float _turrentRotationSpeed = 1f;
    
    public override void Update()
    {
        base.Update();
        _treadOffset += velocity.magnitude * 0.02f;

        // The offset wraps from above 0.05 back to -0.13. For example, a speed of 10 adds 0.2 in
        // one frame, which wraps it at once.
        if(_treadOffset > 0.05f)
        {
            _treadOffset = -0.13f;
        }
        for( int iDex = 0; iDex < treadRenderers.Length; ++iDex )
        {
            treadRenderers[iDex].material.SetTextureOffset("_MainTex", new Vector2(0f, _treadOffset));
        }

        if(GE_GameEngine.instance != null)
        {
            // The check truncates the distance, so it passes for any value from 1000 up to 1001,
            // such as 1000.7, on every frame there. The 900 check excludes distance 0.
            if((int)(GE_GameEngine.instance.getPlayerDist()) % 1000 == 0 )
            {
                if(GE_GameEngine.instance.getPlayerDist() > 900f)
                {
                    FireCannon();
                }
            }
        }

        if( isInUI == false && _turretIndependent == true && velocity.magnitude > 0f && replayMode == false )
        {
            // The turret faces the motion vector turned -90 degrees about the tank's up axis. It
            // eases toward that rotation at a rate scaled by frame time.
            _turretObject.transform.rotation = Quaternion.Lerp(_turretObject.transform.rotation, Quaternion.LookRotation(Quaternion.AngleAxis(-90f, transform.up) * _motionVec.normalized), _turrentRotationSpeed * MGTime.deltaTime);
        }
    }

    public void FireCannon()
    {        
        foreach(ParticleSystem ps in particleSystems)
        {
            ps.Emit(120);
        }
    }
}
