// Stand-in for Unity ML-Agents with no trainer connected and no model: the agent falls back to its
// heuristic. Enabled, it initializes and begins an episode; every physics step it collects
// observations, the heuristic fills one discrete action branch and OnActionReceived takes it.
// EndEpisode counts the episode, logs its rewards as a trainer's summary would, and begins the next.
using System.Collections.Generic;
using Unity.MLAgents.Actuators;
using Unity.MLAgents.Sensors;
using UnityEngine;

namespace Unity.MLAgents
{
    public abstract class Agent : MonoBehaviour
    {
        bool initialized;
        float stepReward, cumulativeReward;
        public int CompletedEpisodes { get; private set; }

        public virtual void Initialize() { }
        public virtual void OnEpisodeBegin() { }
        public virtual void CollectObservations(VectorSensor sensor) { }
        public virtual void OnActionReceived(ActionBuffers actions) { }
        public virtual void Heuristic(in ActionBuffers actionsOut) { }

        void OnEnable()
        {
            if (!initialized)
            {
                initialized = true;
                Initialize();
            }
            OnEpisodeBegin();
        }

        void FixedUpdate()
        {
            stepReward = 0;
            CollectObservations(new VectorSensor());
            var actions = new ActionBuffers(new int[1]);
            Heuristic(in actions);
            OnActionReceived(actions);
        }

        public void AddReward(float increment)
        {
            stepReward += increment;
            cumulativeReward += increment;
        }

        public void SetReward(float reward)
        {
            cumulativeReward += reward - stepReward;
            stepReward = reward;
        }

        public float GetCumulativeReward() => cumulativeReward;

        public void EndEpisode()
        {
            CompletedEpisodes++;
            Debug.Log(name + " episode " + CompletedEpisodes + " ended: reward " + stepReward + ", cumulative reward " + cumulativeReward);
            stepReward = cumulativeReward = 0;
            OnEpisodeBegin();
        }
    }
}

namespace Unity.MLAgents.Sensors
{
    public class VectorSensor
    {
        public readonly List<float> Observations = new List<float>();
        public void AddObservation(float observation) => Observations.Add(observation);
    }
}

namespace Unity.MLAgents.Actuators
{
    public struct ActionSegment<T>
    {
        readonly T[] array;
        public ActionSegment(T[] array) { this.array = array; }
        public int Length => array.Length;
        public T this[int index] { get => array[index]; set => array[index] = value; }
    }

    public struct ActionBuffers
    {
        public ActionSegment<int> DiscreteActions { get; }
        public ActionBuffers(int[] discreteActions) { DiscreteActions = new ActionSegment<int>(discreteActions); }
    }
}
