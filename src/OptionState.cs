/*
 * A state that only logs its object's name when it starts, on every update call, and when it is
 * released.
 */
using UnityEngine;

public class OptionState : BaseState
{
    public override void InitState()
    {
        Debug.LogWarning("Init ============ : " + this.gameObject.name );
    }

    public override void UpdateState()
    {
         Debug.Log("Update ============ : " + this.gameObject.name);
    }

    public override void ReleaseState()
   {
         Debug.LogWarning("Release ============ : " + this.gameObject.name);
   }
}
