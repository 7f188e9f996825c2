/*
 * Runs a collection mode in which drivers score by picking up collectibles placed at random
 * checkpoint positions. On the first Starting state change, Reset spawns 15 collectibles across
 * the player's terrain area, subscribes to each one's pickup event and moves each onto a free
 * checkpoint. While racing, LateUpdate gives each driver that needs a path its nearest
 * collectible, to players as a Target and to computer drivers through DriverAI.SetCollectible. A
 * pickup adds itemScore, relocates the collectible and ends the game once any vehicle has
 * collected itemAmmount items, while Update publishes scores as race positions. Checkpoints must
 * be assigned before Reset runs, since placement draws from them.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameModeCollector : MonoBehaviour
{
    private CatchUp catchUp;
    public int itemAmmount;
    public int itemScore;
    private Transform[] checkpoints;

    /// <summary>
    /// Filled once by Reset and kept across restarts; pickups move collectibles rather than
    /// removing them.
    /// </summary>
    private List<Collectible> collectibles = new List<Collectible>();

    private float trackLength;

    public Transform[] Checkpoints
    {
        get
        {
            return checkpoints;
        }
        set
        {
            checkpoints = value;
        }
    }

    List<KeyValuePair<Driver, float>> kvp = new List<KeyValuePair<Driver, float>>();

    void Awake()
    {
    }

    void Start()
    {
        catchUp = gameObject.AddComponent<CatchUp>();
        // CatchUp's target here is the item count rather than a score total.
        catchUp.TargetScore = itemAmmount;
        catchUp.GatherAIs();
    }

    /// <summary>
    /// Linear scan on squared distance, which ranks the same as distance without a square root;
    /// needs at least one collectible because element 0 seeds the result.
    /// </summary>
    public Transform FindNearest(Vector3 position)
    {
        Transform nearest = collectibles[0].transform;
        float minDis = float.MaxValue;

        for (int i = 0; i < collectibles.Count; ++i)
        {
            float d = (collectibles[i].transform.position - position).sqrMagnitude;
            if (d < minDis)
            {
                minDis = d;
                nearest = collectibles[i].transform;
            }
        }

        

        return nearest;
    }

    public Transform FindBestCollectible(Transform tr)
    {
        float minDis = float.MaxValue;
        Collectible target = null;

        for (int i = 0; i < collectibles.Count; ++i)
        {
            Vector3 offset = collectibles[i].transform.position - tr.position;


            // A collectible already claimed by another driver who is closer to it than tr is
            // skipped.
            if (collectibles[i].nearestAI != null && collectibles[i].nearestAI.transform != tr)
            {
                if (offset.sqrMagnitude > (collectibles[i].nearestAI.transform.position - collectibles[i].transform.position).sqrMagnitude)
                {
                    continue;
                }
            }
            // Only collectibles in front of tr, with a non-negative dot product against its
            // forward direction, are candidates.
            float dot = Vector3.Dot(offset, tr.forward);
            if (dot >= 0)
            {
                float d = offset.sqrMagnitude;
                if (d < minDis)
                {
                    minDis = d;

                    target = collectibles[i];
                }
            }


        }
        // With no candidate, the driver is marked as having no collectible target.
        if (target == null)
        {
            tr.GetComponent<Driver>().hasCollectibleTarget = false;
            return null;
        }

        // The found target is claimed for tr: a previous claimant loses its flag, and a claim tr
        // already holds is left as it is.
        if (target.nearestAI != null && target.nearestAI.transform != tr)
        {
            target.nearestAI.hasCollectibleTarget = false;
            target.nearestAI = tr.GetComponent<Driver>();
            target.nearestAI.hasCollectibleTarget = true;
        }

        else if (target.nearestAI == null)
        {
            target.nearestAI = tr.GetComponent<Driver>();
            target.nearestAI.hasCollectibleTarget = true;
        }

        return target.transform;
    }

    /// <summary>
    /// Same scan as FindNearest but skipping the excepted transform; if that is the only
    /// collectible, element 0 is still returned.
    /// </summary>
    public Transform FindNearestExept(Vector3 position,Transform exeption)
    {
        Transform nearest = collectibles[0].transform;
        float minDis = float.MaxValue;

        for (int i = 0; i < collectibles.Count; ++i)
        {
            if (collectibles[i].transform == exeption)
            {
                continue;
            }
            float d = (collectibles[i].transform.position - position).sqrMagnitude;
            if (d < minDis)
            {
                minDis = d;
                nearest = collectibles[i].transform;
            }
        }



        return nearest;
    }
    void Reset()
    {
        // Spawning happens only on the first reset; later resets only reassign targets.
        if (collectibles.Count == 0)
        {
            Vector3 offset = GameLogic.Instance.TerrainManager.GetPlayerArea().transform.position - GameLogic.Instance.referenceTerrain.transform.position;
            Vector2 size = GameLogic.Instance.TerrainManager.TerrainSize;
            // When the player area sits at the reference terrain's x and z, the spawn range is
            // shifted by half the terrain size to centre it there, so a 200 by 100 terrain gives x
            // from -100 to 100 and z from -50 to 50.
            if (offset.x == 0f && offset.z == 0f)
            {
                offset.x = -size.x / 2f;
                offset.z = -size.y / 2f;
            }

            for (int i = 0; i < 15; ++i)
            {

                Vector2 v = new Vector2(Random.Range(0, size.x) + offset.x, Random.Range(0, size.y) + offset.z);
                collectibles.Add((Instantiate(Resources.Load("Collectible", typeof(GameObject)), new Vector3(v.x, GameLogic.Instance.TerrainManager.GetHeight(v.x, v.y), v.y), new Quaternion()) as GameObject).GetComponent<Collectible>());
                collectibles[i].CollectibleHandler += OnVehicleHitCollectibleTrigger;
                // Each new collectible is already in the list, so TeleportCollectible also
                // compares it against its own position.
                TeleportCollectible(collectibles[i]);
            }

        }
        SetTargetToDrivers();
        if (catchUp != null)
        {
            catchUp.Refresh();
        }
    }

    void Update()
    {
        if (GameLogic.Instance.GameState != GameState.Paused)
        {
            kvp.Clear();
            for (int i = 0; i < GameLogic.Instance.vehicles.Count; i++)
            {
                kvp.Add(new KeyValuePair<Driver, float>(GameLogic.Instance.vehicles[i], GameLogic.Instance.vehicles[i].Score));
            }
            GameLogic.Instance.Positions = kvp;
        }
    }

    void LateUpdate()
    {
        // Targets are reassigned every frame while racing, but only for drivers with need_path
        // set.
        if (GameLogic.Instance.GameState == GameState.Racing)
        {
            SetTargetToDrivers();
        }
    }

    public void OnVehicleHitCollectibleTrigger(Collectible collectible, Driver driver)
    {
        // Pickups outside the Racing state are ignored.
        if ((GameLogic.Instance.GameState != GameState.Racing)) return;

        driver.Score += itemScore;
        driver.lastPickupTime = Time.timeSinceLevelLoad;
        driver.Target = null;

        driver.hasCollectibleTarget = false;

        // The collider is off while the collectible moves and is enabled again at its new place.
        collectible.GetComponent<Collider>().enabled = false;
        TeleportCollectible(collectible);
        collectible.GetComponent<Collider>().enabled = true;

        bool gameOver = false;

        for (int i = 0; i < GameLogic.Instance.vehicles.Count; ++i)
        {

            // Items collected are score divided by itemScore in integer division; with itemScore
            // 10 and itemAmmount 5, a score of 50 ends the game.
            if (GameLogic.Instance.vehicles[i].Score / itemScore >= itemAmmount)
            {
                GameLogic.Instance.GameOver();
                GameLogic.Instance.GUISounds.PlayEvent(GUISound.Wasted);
                GameLogic.Instance.Voices.PlayEvent(eVoices.Game_Over, 0.1f);
                gameOver = true;

            }
        }

        if (!gameOver && GameLogic.Instance.PlayerVehicle == driver)
        {
            // The integer range excludes 5 and gives 0 to 4, and 0 falls through to the item-found
            // line.
            switch (Random.Range(0, 5))
            {
                case 1:
                    GameLogic.Instance.Voices.PlayEvent(eVoices.Great, 0.1f);
                    break;
                case 2:
                    GameLogic.Instance.Voices.PlayEvent(eVoices.Cool, 0.1f);
                    break;
                case 3:
                    GameLogic.Instance.Voices.PlayEvent(eVoices.Awesome, 0.1f);
                    break;
                case 4:
                    GameLogic.Instance.Voices.PlayEvent(eVoices.Waoh, 0.1f);
                    break;
                default:
                    GameLogic.Instance.Voices.PlayEvent(eVoices.Item_Found, 0.1f);
                    break;
            }
            GameLogic.Instance.GUISounds.PlayEvent(GUISound.Notification4);
        }
        catchUp.Refresh();
    }

    public void OnGameStateChanged(GameState state)
    {
        switch (state)
        {
            case GameState.Starting:
                Reset();
                break;
            // On Ending, every vehicle stops racing.
            case GameState.Ending:
                for (int i = 0; i < GameLogic.Instance.vehicles.Count; i++)
                {
                    GameLogic.Instance.vehicles[i].isRacing = false;
                }
                break;
        }
    }

    private void SetTargetToDriver(Driver driver)
    {
        // minIndex starts at 0, so the first slot is used if every entry is null.
        int minIndex = 0;
        float minDis = float.MaxValue;

        for (int i = 0; i < collectibles.Count; i++)
        {
            if (collectibles[i] == null) continue;
            float nd = Vector3.Distance(driver.transform.position, collectibles[i].transform.position);
            if (nd < minDis)
            {
                minDis = nd;
                minIndex = i;
            }
        }
        if (driver.getType() == DriverType.Player)
        {
            driver.Target = collectibles[minIndex].transform;
        }
        else if (driver.getType() == DriverType.Computer)
        {
            ((DriverAI)driver).SetCollectible(collectibles[minIndex]);
        }
    }


    private void SetTargetToDrivers()
    {
        for (int i = 0; i < GameLogic.Instance.vehicles.Count; i++)
        {
            if (GameLogic.Instance.vehicles[i].GetComponent<Driver>().need_path)
                SetTargetToDriver(GameLogic.Instance.vehicles[i]);
        }
    }

    private void TeleportCollectible(Collectible c)
    {
        bool tryAgain = false;
        Transform tr;
        do
        {
            // The loop exits only when tryAgain is true. The picked checkpoint must not share x
            // and z with any collectible, c included, must differ from c's position on both x and
            // z, and must be at least 50 units from every vehicle; otherwise another checkpoint is
            // drawn.
            tr = checkpoints[Random.Range(0, checkpoints.Length)];

            bool sameItemPos = false;
            for (int i = 0; i < collectibles.Count; ++i)
            {
                if(tr.position.x == collectibles[i].transform.position.x && tr.position.z == collectibles[i].transform.position.z)
                {
                    sameItemPos = true;
                    break;
                }
            }
            if (sameItemPos)
            {
                Debug.Log("Tried to spawn in another collectible!");
                continue;
            }


            if (tr.position.x != c.transform.position.x && tr.position.z != c.transform.position.z)
            {
                tryAgain = true;
            }


            if (tryAgain)
            {
                for (int j = 0; j < GameLogic.Instance.vehicles.Count; j++)
                {
                    if (Vector3.Distance(tr.position, GameLogic.Instance.vehicles[j].transform.position) < 50f)
                    {
                        tryAgain = false;
                        break;
                    }
                }
            }
        } while (tryAgain == false);
        // Height comes from the terrain, so only the checkpoint's x and z are used.
        c.transform.position = new Vector3(tr.position.x, GameLogic.Instance.TerrainManager.GetHeight(tr.position.x, tr.position.z), tr.position.z);
    }

    private int getLeadingCarIndex()
    {
        // Returns the first vehicle with the highest score, since a tie does not replace the
        // leader; with no vehicles it returns 0.
        int leadingIndex = 0;
        int leadingScore = -1;
        for (int i = 0; i < GameLogic.Instance.vehicles.Count; ++i)
        {
            if (GameLogic.Instance.vehicles[i].Score > leadingScore)
            {
                leadingIndex = i;
                leadingScore = GameLogic.Instance.vehicles[i].Score;
            }
        }
        return leadingIndex;
    }
}
