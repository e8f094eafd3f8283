/*
 * Who rides a race bike: the player from Input, or the computer. The computer rides at its top
 * speed while behind the player and slows toward its lowest speed the further ahead it gets.
 * m_nitro fills from 0 to 1; exactly 1 means the nitro is ready.
 */
using UnityEngine;

public abstract class cRacer
{
	public bool m_isHumanControl;
	public int m_spriteIndex;
	public string m_name;
	public bool m_isActive;
	public bool m_isNeedReset;
	public float m_nitro = 0f;
	public float m_playerPosX;
	public cBikeParams m_bikeParams;

	/// <summary>
	/// The speed the racer wants at posX.
	/// </summary>
	public abstract float getWantedSpeed(float posX);

	/// <summary>
	/// Whether the racer fires its nitro once it is ready.
	/// </summary>
	public abstract bool isWantNitro(float posX);
}

public class cRacerHuman : cRacer
{
	public override float getWantedSpeed(float posX)
	{
		return m_bikeParams.m_maxSpeed * Mathf.Clamp01(Input.GetAxis("Vertical"));
	}

	public override bool isWantNitro(float posX)
	{
		return Input.GetKey(KeyCode.Space);
	}
}

public class cRacerAI : cRacer
{
	/// <summary>
	/// How far ahead of the player the computer has slowed to its lowest speed.
	/// </summary>
	public float m_slowDownDistance = 50f;

	public override float getWantedSpeed(float posX)
	{
		float ahead = Mathf.Clamp01((posX - m_playerPosX) / m_slowDownDistance);
		return m_bikeParams.m_maxSpeed + (m_bikeParams.m_minSpeed - m_bikeParams.m_maxSpeed) * ahead;
	}

	public override bool isWantNitro(float posX)
	{
		return posX < m_playerPosX;
	}
}
