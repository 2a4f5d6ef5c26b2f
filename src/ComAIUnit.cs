/*
 * Base for unit behaviours. Init stores the GameUnit that subclasses reach through the GameUnit
 * property, and Dispose clears it. Every other hook is a virtual no-op, and GetNode returns null,
 * for subclasses to override as needed.
 */
using System;
using GameEditor;
using UnityEngine;

public class ComAIUnit : IDisposable
{
	private GameUnit m_GameUnit;

	public GameUnit GameUnit
	{
		get { return m_GameUnit; }
	}

	public virtual void Init(GameUnit unit)
	{
		m_GameUnit = unit;
	}

	public virtual void GetDamage(float value, string fromUid)
	{

	}

	public virtual void PlayNode()
	{

	}

	public virtual MapXmlUnitNode GetNode()
	{
		return null;
	}

	public virtual void JumpNodeTo(string value)
	{

	}

	public virtual void JumpSequenceTo(string value)
	{

	}

	public virtual void JumpSequenceNodeTo(string value)
	{

	}

	public virtual void AddBuff(UnitNodeType type, string value)
	{

	}

	public virtual void CheckBuff(BuffType type)
	{

	}

	public virtual void CheckBuff(IfType type)
	{

	}

	public virtual void Update()
	{

	}

	public virtual void Dispose()
	{
		m_GameUnit = null;
	}
}
