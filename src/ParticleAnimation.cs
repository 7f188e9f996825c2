/*
 * Makes a child particle system pulse by cycling its emission rate through four timed phases:
 * Start ramps from 0 up to the rate set on the system, Run holds it, Stop ramps back down and
 * Pause keeps it at 0. UpdateState enters a phase, resets the timer and draws that phase's length
 * from its TimeRange. Update interpolates within the phase and moves on to the next one when the
 * timer reaches the drawn length.
 */
using UnityEngine;

public class ParticleAnimation : MonoBehaviour
{
    public TimeRange StartTimeRange;
    public TimeRange StopTimeRange;
    public TimeRange RunTimeRange;
    public TimeRange PauseTimeRange;

    private ParticleState m_State;
    private ParticleSystem m_ParticleSystem;
    private float m_TimeCurrent;
    private float m_TimeMax;
    /// <summary>
    /// Emission rate read from the particle system in Start; every phase scales from it.
    /// </summary>
    private float m_maxEmission;

    private void UpdateState(ParticleState state)
    {
        m_State = state;
        m_TimeCurrent = 0;

        switch (state)
        {
            case ParticleState.ParticleStart:
                m_ParticleSystem.emissionRate = 0;
                // Random.Range with floats can return either bound, so setting min equal to max
                // gives a fixed length.
                m_TimeMax = Random.Range(StartTimeRange.min, StartTimeRange.max);
                break;

            case ParticleState.ParticleRun:
                m_ParticleSystem.emissionRate = m_maxEmission;
                m_TimeMax = Random.Range(RunTimeRange.min, RunTimeRange.max);
                break;

            case ParticleState.ParticleStop:
                m_ParticleSystem.emissionRate = m_maxEmission;
                m_TimeMax = Random.Range(StopTimeRange.min, StopTimeRange.max);
                break;

            case ParticleState.ParticlePause:
                m_ParticleSystem.emissionRate = 0;
                m_TimeMax = Random.Range(PauseTimeRange.min, PauseTimeRange.max);
                break;

            default:
                break;
        }
    }

    private void Start()
    {
        m_ParticleSystem = GetComponentInChildren<ParticleSystem>();

        if (m_ParticleSystem)
        {
            m_maxEmission = m_ParticleSystem.emissionRate;
            // Integer Random.Range excludes its upper bound, so the first state is the enum value
            // 0, 1 or 2, which lets instances start in different phases.
            UpdateState((ParticleState)Random.Range(0, 3));
        }
        else
        {
            // Without a particle system the component disables itself, so Update never touches a
            // null system.
            enabled = false;
        }
    }

    private void Update()
    {
        m_TimeCurrent += Time.deltaTime;

        if(m_TimeCurrent < m_TimeMax)
        {
            switch (m_State)
            {
                case ParticleState.ParticleStart:
                    // Linear ramp: in a 2 s phase, at 0.5 s the rate is a quarter of the maximum;
                    // Stop uses the mirror value, three quarters.
                    float t0 = m_TimeCurrent / m_TimeMax;
                    m_ParticleSystem.emissionRate = m_maxEmission * t0;
                    break;
                case ParticleState.ParticleRun:
                    m_ParticleSystem.emissionRate = m_maxEmission;
                    break;
                case ParticleState.ParticleStop:
                    float t1 = 1.0F - (m_TimeCurrent / m_TimeMax);
                    m_ParticleSystem.emissionRate = m_maxEmission * t1;
                    break;
                case ParticleState.ParticlePause:
                    m_ParticleSystem.emissionRate = 0;
                    break;
                default:
                    break;
            }
        }
        else
        {
            // Once the drawn length is reached, the cycle moves Start→Run→Stop→Pause→Start; a
            // zero-length phase ends after one frame.
            switch (m_State)
            {
                case ParticleState.ParticleStart:
                    UpdateState(ParticleState.ParticleRun);
                    break;

                case ParticleState.ParticleRun:
                    UpdateState(ParticleState.ParticleStop);
                    break;

                case ParticleState.ParticleStop:
                    UpdateState(ParticleState.ParticlePause);
                    break;

                case ParticleState.ParticlePause:
                    UpdateState(ParticleState.ParticleStart);
                    break;

                default:
                    break;
            }
        }
    }
}
