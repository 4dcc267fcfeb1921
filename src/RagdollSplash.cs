/*
 * Plays a water splash once per ragdoll. On the first trigger contact with a Water-layer collider,
 * it plays the splash sound and sets a flag that ignores later contacts. If ArCullTest accepts the
 * position, it also spawns the splash effect, which is destroyed after 3 seconds.
 */
using UnityEngine;

public class RagdollSplash : MonoBehaviour
{
    [SerializeField] GameObject splashEffect;
    bool splashed;

    public void OnTriggerEnter(Collider other)
    {
        if (splashed)
        {
            return;
        }
        if (other.gameObject.layer == LayerMask.NameToLayer("Water"))
        {
            if (PlayAreaWall.Instance().ArCullTest(transform.position))
            {
                GameObject splashFX = Instantiate(splashEffect, transform.position, Quaternion.identity);
                Destroy(splashFX, 3.0f);
            }
            splashed = true;
            SoundManager.PlaySoundAt(GameSound.Gameplay_Water_Splash, transform.position, 1.0f);
        }
        
    }
}
