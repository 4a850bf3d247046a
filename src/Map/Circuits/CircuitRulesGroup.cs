/*
 * Asset that collects several CircuitRules assets into one list.
 */
using System.Collections.Generic;
using Map.Circuits;
using UnityEngine;

namespace Map.Circuits
{
    [CreateAssetMenu(fileName = "Circuit/CircuitGroup", order = 1)]
    public class CircuitRulesGroup : ScriptableObject
    {
        public List<CircuitRules> CircuitRules;
    }
}
