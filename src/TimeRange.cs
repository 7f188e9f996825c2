/// <summary>
/// A serializable pair of float bounds, min and max.
/// </summary>
[System.Serializable]
public class TimeRange
{
	public float min;
	public float max;
}
