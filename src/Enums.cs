/// <summary>
/// Defines the value sets for quality, input, game modes and states, voice cues, dialog buttons,
/// purchase results and store states, along with GUISound float constants and two event delegates.
/// Two members are aliases: InputAuto.Custom equals Semi and DriverType.Player equals Human, so
/// each pair compares equal and either name may be printed. TerrainMeshResolution's values 1, 2 and
/// 4 are used directly as the sample step in TerrainManager.CreateTerrain. GameMode starts at
/// Undefined = -1, which puts Freeride at 0.
/// </summary>
public enum QualityGame
{
	QG_Low,
	QG_Medium,
	QG_High
}

public enum QualityPosteffect
{
	QP_None,
	QP_WithoutFlare,
	QP_Full
}

public enum QualityRain
{
	QR_None,
	QR_Simple,
	QR_Full
}

public enum QualitySandStorm
{
	QSS_None,
	QSS_Full
}

public enum QualityShader
{
	QS_Simple,
	QS_Full
}

public enum TerrainMeshResolution
{
	Full = 1,
	Half = 2,
	Quarter = 4
}

public enum InputType
{
	TouchAll,
	WheelTouchGas,
	GyroTouchGas,
	CNT,
	Keyboard,
	Controller
}

public enum InputAuto
{
	Auto,
	Semi,
	Custom = Semi
}

public enum GameMode
{
	Undefined = -1,
	Freeride,
	Jam,
	Collector,
	Race,
	Knockout,
	ABRace
}

public enum GameType
{
	Career,
	QUickRace
}

public enum OpponentsType
{
	None,
	Random,
	Same
}

public enum ParticleState
{
	ParticleStart,
	ParticleRun,
	ParticleStop,
	ParticlePause
}

public enum GameState
{
	Starting,
	Racing,
	Paused,
	Ending,
	Ended
}

public enum DriverType
{
	Unknown,
	Human,
	Player = Human,
	Computer
}

public enum Difficulty
{
	Easy,
	Normal,
	Challenging
}

public enum eVoices
{
	Three,
	Two,
	One,
	Go,
	Lap_Complete,
	Final_Lap,
	Wrong_Checkpoint,
	Proceed_To_Another_Gate,
	Gate_Won,
	Item_Found,
	Great,
	Cool,
	Awesome,
	Waoh,
	Second,
	Third,
	Fourth,
	Fifth,
	Sixth,
	Congratulations,
	You_Win,
	Game_Over
}

public enum eDialogButton
{
	Ok,
	Cancel,
	Later_BuyCoins,
	OkCancel
}

public static class GUISound
{
	public const float Activate = 45f;
	public const float Notification4 = 55f;
	public const float Wasted = 65f;
}

public delegate void GameStateChangedHandler(GameState state);

public delegate void GateHitHandler(Gate gate, Driver driver);

public enum PurchaseResponse
{
	RESULT_OK,
	RESULT_FAIL,
	RESULT_USER_CANCEL,
	RESULT_ITEM_ALREADY_OWNED
}

public enum InAppManagerState
{
	Unset,
	Starting,
	Ready_W_SKU,
	Ready_WO_SKU,
	Fail
}
