/*
 * A race bike's speed limits and acceleration.
 */
public class cBikeParams
{
	public float m_maxSpeed = 20f;
	public float m_minSpeed = 14f;
	public float m_acc = 50f;

	public cBikeParams clone()
	{
		return (cBikeParams)MemberwiseClone();
	}
}
