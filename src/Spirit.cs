using UnityEngine;

/// <summary>
/// The spirit of a blade shown during its spirit attack. It idles until TriggerAttack, then plays
/// its attack for AttackDuration seconds and fades out.
/// </summary>
public class Spirit : Effect
{
    public SkeletonAnimation IdleAnimation;
    public SkeletonAnimation AttackAnimation;
    public float AttackDuration = 1.0f;

    private bool mIsLocal = true;
    private bool mAttacking;
    private float mAttackTime;

    /// <summary>
    /// The local player's spirit faces right, the opponent's is mirrored to face left.
    /// </summary>
    public bool IsLocal
    {
        get { return mIsLocal; }
        set
        {
            mIsLocal = value;
            Vector3 scale = transform.localScale;
            scale.x = Mathf.Abs(scale.x) * (mIsLocal ? 1.0f : -1.0f);
            transform.localScale = scale;
        }
    }

    public bool IsAttacking
    {
        get { return mAttacking; }
    }

    protected override void OnInitialized()
    {
        mAttacking = false;
        mAttackTime = 0.0f;
        ShowAnimation(IdleAnimation, true);
        ShowAnimation(AttackAnimation, false);
    }

    public void TriggerAttack()
    {
        mAttacking = true;
        mAttackTime = 0.0f;
        ShowAnimation(IdleAnimation, false);
        ShowAnimation(AttackAnimation, true);
    }

    protected override void OnUpdate()
    {
        if (mAttacking)
        {
            mAttackTime += Time.deltaTime;
            if (mAttackTime >= AttackDuration)
            {
                mAttacking = false;
                Stop(false);
            }
        }
    }

    /// <summary>
    /// Drops the references to the animation assets. Safe on a destroyed spirit.
    /// </summary>
    public void Dereference()
    {
        IdleAnimation = null;
        AttackAnimation = null;
    }

    static void ShowAnimation(SkeletonAnimation anim, bool show)
    {
        if (anim != null)
        {
            anim.gameObject.SetActive(show);
        }
    }
}
