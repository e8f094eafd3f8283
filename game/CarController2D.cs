/*
 * Drives a race bike's Rigidbody2D toward the speed its racer wants while the racer is active
 * and a wheel touches the ground. Nitro fills over m_nitroFillTime; once full and fired, it
 * burns for m_nitroTime with the FX_Nitro child shown, raising speed and acceleration.
 */
using UnityEngine;

public class CarController2D : MonoBehaviour
{
	public cRacer m_racer;
	public bool m_isGroundedMy;
	public bool m_isDead;
	public float MaxSpeed = 20f;
	public float Acceleration = 50f;
	public float m_nitroFillTime = 10f;
	public float m_nitroTime = 2f;
	public float m_nitroBoost = 1.5f;

	private Rigidbody2D m_rigid;
	private Collider2D[] m_wheels;
	private float m_nitroLeft = 0f;

	void Start()
	{
		m_rigid = GetComponent<Rigidbody2D>();
		m_wheels = GetComponentsInChildren<Collider2D>();
	}

	void FixedUpdate()
	{
		m_isGroundedMy = false;
		foreach (Collider2D c in m_wheels)
		{
			if (c && !c.isTrigger && c.IsTouchingLayers(-1))
				m_isGroundedMy = true;
		}
		if (m_racer == null || !m_racer.m_isActive || m_isDead)
			return;

		float posX = transform.position.x;
		updateNitro(posX);
		float boost = (m_nitroLeft > 0f) ? m_nitroBoost : 1f;
		if (m_isGroundedMy)
		{
			float wanted = Mathf.Clamp(m_racer.getWantedSpeed(posX), 0f, MaxSpeed) * boost;
			Vector2 v = m_rigid.velocity;
			v.x = Mathf.MoveTowards(v.x, wanted, Acceleration * boost * Time.fixedDeltaTime);
			m_rigid.velocity = v;
		}
	}

	private void updateNitro(float posX)
	{
		Transform fx = transform.Find("FX_Nitro");
		if (m_nitroLeft > 0f)
		{
			m_nitroLeft -= Time.fixedDeltaTime;
			m_racer.m_nitro = Mathf.Clamp01(m_nitroLeft / m_nitroTime);
			if (m_nitroLeft <= 0f)
			{
				m_nitroLeft = 0f;
				m_racer.m_nitro = 0f;
				if (fx)
					fx.gameObject.SetActive(false);
			}
			return;
		}
		if (m_racer.m_nitro < 1f)
		{
			m_racer.m_nitro = Mathf.Min(1f, m_racer.m_nitro + Time.fixedDeltaTime / m_nitroFillTime);
		}
		else if (m_racer.isWantNitro(posX))
		{
			m_nitroLeft = m_nitroTime;
			if (fx)
				fx.gameObject.SetActive(true);
		}
	}
}
