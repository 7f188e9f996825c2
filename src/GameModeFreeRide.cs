/*
 * Lets vehicles roam freely by giving each one a random checkpoint as its target on Starting, and
 * a new random one whenever it comes within 5 units of its current target, until the game has
 * ended. Checkpoints must be assigned before the Starting state change.
 */
using UnityEngine;

public class GameModeFreeRide : MonoBehaviour
{
    #region Private variables

    private Transform[] checkpoints;

    #endregion

    #region Public properties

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

    #endregion

    #region Private functions

    void Start()
    {
    }


    void Update()
    {
        if (GameLogic.Instance.GameState != GameState.Ended)
        {
            // check vehicles for distance from last assigned checkpoint and compare it to a sphere, placed at checkpoint
            for (int i = 0; i < GameLogic.Instance.vehicles.Count; i++)
            {
                // Each vehicle needs a non-null Target here, which Reset supplies on Starting.
                if (Vector3.Distance(GameLogic.Instance.vehicles[i].transform.position, GameLogic.Instance.vehicles[i].Target.position) <= 5)
                {
                    // The draw can pick the same checkpoint that was just reached.
                    GameLogic.Instance.vehicles[i].Target = checkpoints[Random.Range(0, checkpoints.Length)];
                }
            }
        }
    }

    void Reset()
    {
        for (int i = 0; i < GameLogic.Instance.vehicles.Count; i++)
        {
            GameLogic.Instance.vehicles[i].Target = checkpoints[Random.Range(0, checkpoints.Length)];
        }
    }

    #endregion

    #region Public functions

    // when game state changes
    public void OnGameStateChanged(GameState state)
    {
        switch (state)
        {
            case GameState.Starting:
                Reset();
                break;
        }
    }
    #endregion
}
