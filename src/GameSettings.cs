/*
 * Keeps race and menu settings in one lazily built object. The first read of Instance loads the
 * DataSettings text asset from Resources, deserializes its XML into the car, map and driver lists,
 * and sets the quality levels and opponent limit. Most properties simply store a value.
 * NumberOfDrivers is capped by that opponent limit, and PlayerVehicle turns PlayerProfile's
 * selected index into a car or null. SetupQuality reads PlayerProfile.Instance, so that must be
 * usable when GameSettings is first built.
 */
using UnityEngine;
using System.IO;
using System.Xml.Serialization;
using System;

public class GameSettings
{
    private static GameSettings _instance;

    public enum LastEvent
    {
        Menu,
        Career,
        QuickRace,
        Credits
    };
    public LastEvent lastEventForGA;
    private LastEvent _lastEvent;

    public int currentCareerEvent = 0;

    private GameType _selectedGameType;
    private GameMode _selectedGameMode = GameMode.Jam;
    private int _numberOfDrivers = 4;
    private OpponentsType _opponents = OpponentsType.Random;
    private string _mapPath = "Hawaii";
    private float _difficulty = 0f;
    private float _raceLength = 0f;
    private int _checkpointScore = 1;
    private int _checkpointAmmount = 5;
    private int _laps = 1;
    private int _targetScore = 10;
    private int _racetrack = 0;

    private int _lastMenuImage;

    private DataSettings dataSettings;

    public bool loadmenu;

    /// <summary>
    /// The constructor is private, so Instance is the only way to get one. If the asset is missing,
    /// Resources.Load returns null and reading its text throws.
    /// </summary>
    private GameSettings()
    {
        TextAsset txtAsset = Resources.Load<TextAsset>("DataSettings");
        XmlSerializer serializer = new XmlSerializer(typeof(DataSettings));
        dataSettings = serializer.Deserialize(new StringReader(txtAsset.text)) as DataSettings;
        lastEvent = LastEvent.Menu;
        SetupQuality();
    }

    public static GameSettings Instance
    {
        get
        {
            // Built on the first read and the same object is returned after.
            if (_instance == null)
            {
                _instance = new GameSettings();
            }
            return _instance;
        }
    }

    public LastEvent lastEvent
    {
        get { return _lastEvent; }
        set
        {
            _lastEvent = value;
        }
    }

    public GameType GameType
    {
        get { return _selectedGameType; }
        set
        {
            _selectedGameType = value;
        }
    }

    public GameMode GameMode
    {
        get { return _selectedGameMode; }
        set
        {
            _selectedGameMode = value;
        }
    }


    public int NumberOfDrivers
    {
        get { return _numberOfDrivers; }
        set {
            // Caps the value at maxOppenents + 1, the player plus opponents; for example, with
            // maxOppenents 3 a request for 6 stores 4. Lower values, zero or negative included,
            // are stored as given.
            _numberOfDrivers = value > maxOppenents+1 ? maxOppenents+1 : value;
        }
    }

    public float difficulty
    {
        get { return _difficulty; }
        set { _difficulty = value; }
    }

    public OpponentsType opponents
    {
        get { return _opponents; }
        set { _opponents = value; }
    }

    public float raceLength
    {
        get { return _raceLength; }
        set { _raceLength = value; }
    }

    public string mapPath
    {
        get { return _mapPath; }
        set { _mapPath = value; }
    }

    public int raceTrack
    {
        get { return _racetrack; }
        set { _racetrack = value; }
    }

    public int checkpointScore
    {
        get { return _checkpointScore; }
        set { _checkpointScore = value; }
    }

    public int checkpointAmmount
    {
        get { return _checkpointAmmount; }
        set { _checkpointAmmount = value; }
    }

    public int laps
    {
        get { return _laps; }
        set { _laps = value; }
    }

    public int targetScore
    {
        get { return _targetScore; }
        set { _targetScore = value; }
    }

    public int lastMenuImage
    {
        get { return _lastMenuImage; }
        set { _lastMenuImage = value; }
    }

    public VehicleInfo PlayerVehicle
    {
        get
        {
            // Out-of-range indices, such as -1 or one past the last car, return null instead of
            // throwing.
            return PlayerProfile.Instance.PlayerVehicleIndex < 0 ||
                PlayerProfile.Instance.PlayerVehicleIndex >= dataSettings.cars.Length ? null : dataSettings.cars[PlayerProfile.Instance.PlayerVehicleIndex];
        }
    }

    public VehicleInfo[] AllVehicle
    {
        get
        {
            return dataSettings.cars;
        }
    }

    public MapInfo[] AllMaps
    {
        get
        {
            return dataSettings.maps;
        }
    }

    public DriverInfo[] AllDirverNames
    {
        get
        {
            return dataSettings.drivers;
        }
    }

    #region quality stuff

    QualityPosteffect qPosteffect;

    public QualityPosteffect PosteffectQuality
    {
        get { return qPosteffect; }
    }

    QualityRain qRain;

    public QualityRain RainQuality
    {
        get { return qRain; }
    }

    QualitySandStorm qSandstorm;

    public QualitySandStorm SandstormQuality
    {
        get { return qSandstorm; }
    }

    QualityShader qShader;

    public QualityShader ShaderQuality
    {
        get { return qShader; }
    }

    TerrainMeshResolution qTerrain;

    public TerrainMeshResolution TerrainQuality
    {
        get { return qTerrain; }
    }

    int maxOppenents;

    public int MaxOpponents
    {
        get { return maxOppenents; }
    }

    /// <summary>
    /// Sets each quality field in several passes, with later assignments replacing earlier ones,
    /// and logs the values left at the end.
    /// </summary>
    public void SetupQuality()
    {
        qPosteffect = QualityPosteffect.QP_Full;
        qRain = QualityRain.QR_Full;
        qSandstorm = QualitySandStorm.QSS_Full;
        qShader = QualityShader.QS_Full;
        qTerrain = TerrainMeshResolution.Full;
        // The opponent limit is 5, lowered to 3 on machines reporting fewer than 4 processors; the
        // quality switch below leaves it alone. With 2 processors, NumberOfDrivers is capped at 4.
        maxOppenents = 5;

        qPosteffect = QualityPosteffect.QP_None;
        qRain = QualityRain.QR_Simple;
        qSandstorm = QualitySandStorm.QSS_None;
        qShader = QualityShader.QS_Simple;
        qTerrain = TerrainMeshResolution.Half;
        if (SystemInfo.processorCount < 4)
        {
            maxOppenents = 3;
        }

        switch (PlayerProfile.Instance.Quality)
        {
            case QualityGame.QG_Low:
                qPosteffect = QualityPosteffect.QP_None;
                qRain = QualityRain.QR_None;
                qSandstorm = QualitySandStorm.QSS_None;
                qShader = QualityShader.QS_Simple;
                qTerrain = TerrainMeshResolution.Half;
                break;
            case QualityGame.QG_Medium:
                qPosteffect = QualityPosteffect.QP_None;
                qRain = QualityRain.QR_Full;
                qSandstorm = QualitySandStorm.QSS_None;
                qShader = QualityShader.QS_Simple;
                qTerrain = TerrainMeshResolution.Half;
                break;
            case QualityGame.QG_High:
                qPosteffect = QualityPosteffect.QP_None;
                qRain = QualityRain.QR_Full;
                qSandstorm = QualitySandStorm.QSS_Full;
                qShader = QualityShader.QS_Full;
                qTerrain = TerrainMeshResolution.Half;
                break;
        }
        qPosteffect = QualityPosteffect.QP_None;
        qRain = QualityRain.QR_Simple;
        qSandstorm = QualitySandStorm.QSS_None;
        qShader = QualityShader.QS_Simple;
        qTerrain = TerrainMeshResolution.Quarter;
        Debug.Log("Quality for Posteffect: " + qPosteffect);
        Debug.Log("Quality for Rain: " + qRain);
        Debug.Log("Quality for Sandstrom: " + qSandstorm);
        Debug.Log("Quality for Shader: " + qShader);
        Debug.Log("Quality for Terrain: " + qTerrain);
        Debug.Log("Number of Opponents: " + maxOppenents);
    }

    #endregion

    /// <summary>
    /// Searches the cars in order and returns the first whose Id equals id, or null when none does.
    /// </summary>
    public VehicleInfo GetCarByID(string id)
    {
        for (int i = 0; i < AllVehicle.Length; i++)
        {
            if (AllVehicle[i].Id.Equals(id))
                return AllVehicle[i];
        }
        return null;


    }

}
