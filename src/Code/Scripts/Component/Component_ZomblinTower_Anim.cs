using UnityEngine;

public class Component_ZomblinTower_Anim : MonoBehaviour
{

    public Animator animator;

    void Awake()
    {
        //Randomize the start of the neon light animation so they aren't in sync
        animator.Update(UnityEngine.Random.Range(0f, 1f));
    }

    public void PlayTapAnim()
    {
        animator.SetTrigger("Tap");
    }

    public void PlayDestroyAnim()
    {
        animator.SetTrigger("Destroy");
        // The sound starts together with the trigger rather than from an animation event.
        Singleton<AudioManager>.Instance.Play( Singleton<AudioManager>.Instance.SFX_ZomblinTowerDestroyed, 1f );
    }
}
