/*
 * Base wrapper for objects that GameFactory hands out and takes back. GetObj marks the wrapped
 * object as in use, and ObjectReturned marks it as free again. EqualsObject compares by reference,
 * so a returned object can be matched to its wrapper.
 */
using System;
using UnityEngine;


public abstract class GameFactoryBaseObj
{
    public enum GameFactoryObjIDs
	{
		eTarget,
		eTargetEditorData,
		eWave,
		eWaveEditorData,
		eCutEditorData,
		eComboText,
        eTargetGroupsEditorData,
        eOrbToGauge,
		eTargetGlowImg,
		/// <summary>
		/// This last value is the number of kinds, not a kind of object.
		/// </summary>
		eNumTypes
	}

	protected GameFactoryObjIDs type;
	protected object obj;
	
	private bool inUse;
	
	protected GameFactoryBaseObj()
	{
		
	}
	
	public GameFactoryObjIDs Type
	{
		get { return this.type; }
	}
	
	public bool InUse
	{
		get { return this.inUse; }
	}
	
	public virtual void ObjectReturned()
	{
		this.inUse = false;
	}
	
	public virtual object GetObj()
	{
		this.inUse = true;
		return this.obj;
	}
	
	public bool EqualsObject(object objTest)
	{
		return this.obj == objTest;
	}
	
	public virtual void Destroy()
	{
		this.obj = null;
	}
}
