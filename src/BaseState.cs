/*
 * Base for app states, with empty virtual hooks for init, per-frame update and release that
 * subclasses override.
 */
using UnityEngine;

public class BaseState : MonoBehaviour 
{
    #region Basic

    public virtual void InitState()
    {
    }

    public virtual void UpdateState()
    {
    }

    public virtual void ReleaseState()
    {
    }

    #endregion
}
