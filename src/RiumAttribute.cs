/*
 * Gathers the components of a placeable object so other code can switch them as a group. Awake
 * fills the renderer, rigidbody and collider references only where the inspector left them empty,
 * and always looks up the behaviour references on this object plus the action points in its
 * children. The other methods toggle behaviours, kinematic state, colliders and trigger mode, or
 * test collider bounds, through those cached references, so they rely on Awake having run.
 */
using UnityEngine;

public class RiumAttribute : MonoBehaviour
{
	public bool allyCanPickUp;
	public bool everyPlayerCanPickUp;

	public int mySettingNumber = -1;

	public MeshRenderer meshRenderer;
	public Rigidbody rigid;
	public Collider[] col;

	public RiumStatus riumStatus;
	public RiumCharacter riumCharacter;
	public RiumCampFire riumCampFire;
	public RiumEnemy riumEnemy;
	public RiumExploder riumExploder;
	public RiumFlameThrower riumFlameThrower;
	public RiumFood riumFood;
	public RiumEgg riumEgg;
	public RiumMerukari riumMerukari;
	public RiumVendingMachine riumVemdingMachine;
	public RiumWeapon riumWeapon;
	public RigidObject rigidObject;
	public RiumCharacterActionPoint[] actionPoint;
    public RiumAccessory accessory;

    void Awake()
	{
		if (meshRenderer == null)
		{
			meshRenderer = GetComponentInChildren<MeshRenderer>();
		}
		if (rigid == null)
		{
			rigid = GetComponentInChildren<Rigidbody>();
		}

		// This fallback collects only BoxColliders; other collider types in the children stay out
		// of col.
		if (col.Length == 0)
		{
			col = GetComponentsInChildren<BoxCollider>();
		}


		// These lookups run every time and only on this GameObject, so inspector assignments to
		// them are replaced, with null where the component is absent.
		riumStatus			= GetComponent<RiumStatus>();
		riumCharacter		= GetComponent<RiumCharacter>();
		riumCampFire		= GetComponent<RiumCampFire>();
		riumEnemy			= GetComponent<RiumEnemy>();
		riumExploder		= GetComponent<RiumExploder>();
        riumFlameThrower    = GetComponent<RiumFlameThrower>();
        riumFood			= GetComponent<RiumFood>();
		riumEgg				= GetComponent<RiumEgg>();
		riumMerukari		= GetComponent<RiumMerukari>();
        riumVemdingMachine  = GetComponent<RiumVendingMachine>();
        riumWeapon          = GetComponent<RiumWeapon>();
        rigidObject         = GetComponent<RigidObject>();
        // Searches this object and its children, giving an empty array when there are none.
        actionPoint         = GetComponentsInChildren<RiumCharacterActionPoint>();      
        accessory           = GetComponent<RiumAccessory>();
    }

    /// <summary>
    /// Switches the egg's countdown on or off.
    /// </summary>
    public void SetRiumActive(bool flag)
    {
        // Does nothing on objects without a RiumEgg component.
        if (riumEgg != null)
        {
            riumEgg.isActive = flag;
        }

    }


    /// <summary>
    /// Switches the self-acting behaviours together; the null checks let it run on objects that
    /// carry only some of them.
    /// </summary>
    public void SetEnableForItemAddTool(bool flag)
	{

		for (int i = 0; i < actionPoint.Length; i++)
		{
			actionPoint[i].enabled = flag;
		}

		if (riumCampFire != null)
		{
			riumCampFire.enabled = flag;
		}

		if (riumEnemy != null)
		{
			riumEnemy.enabled = flag;
		}

		if (riumExploder != null)
		{
			riumExploder.enabled = flag;
		}
        if (riumFlameThrower != null)
        {
            riumFlameThrower.enabled = flag;
        }

        if (accessory != null)
        {
            accessory.enabled = flag;
        }

        // The layer change does not depend on flag and reaches only this object and its direct
        // children, not deeper descendants.
        int childCount = gameObject.transform.childCount;
        gameObject.layer = 2;
        for (int i = 0; i < childCount; i++)
        {
            gameObject.transform.GetChild(i).gameObject.layer = 2;
        }
    }

    public void SetRigidBodyIsKinematic(bool flag)
	{
		if (rigid != null)
		{
			rigid.isKinematic = flag;
		}
	}

	public void SetEnabled_Collider(bool flag)
	{
		for (int i = 0; i < col.Length; i++)
		{
			col[i].enabled = flag;
		}

	}
	public void SetCollider_IsTrigger(bool flag)
	{
		for (int i = 0; i < col.Length; i++)
		{
			col[i].isTrigger = flag;
		}
	}

	public void SetActionPoint_IsEnabled (bool flag)
	{
		for (int i = 0; i < actionPoint.Length; i++)
		{
			actionPoint[i].enabled = flag;
		}
	}

	/// <summary>
	/// Compares world-space axis-aligned boxes, so true can come from boxes that overlap while the
	/// actual shapes do not; returns false when col is empty.
	/// </summary>
	public bool CheckIntersectsBounds(Bounds b)
	{
		for (int i = 0; i < col.Length; i++)
		{
			if (col[i].bounds.Intersects(b))
			{
				return true;
				
			}
		}

		return false;
	}

}
