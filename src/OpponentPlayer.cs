/// <summary>
/// Stores an opponent's vehicle index and AI difficulty; GetCar returns that vehicle's Id from
/// GameSettings.
/// </summary>
[System.Serializable]
public class OpponentPlayer
{
	public int Vehicle;
	public float AIDifficulty;

	public string GetCar()
	{
		return GameSettings.Instance.AllVehicle[Vehicle].Id;
	}
}
