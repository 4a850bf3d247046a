/*
 * Recolours this object's particle system whenever the terrain type reported by a
 * GroundLayerDetector changes, using a start-colour table set in the inspector.
 */
using System;
using System.Collections.Generic;
using EVVONEX.Effects;
using UnityEngine;

public class ParticleColorChanger : MonoBehaviour
{
	[SerializeField] private GroundLayerDetector _layerDetector;

	public List<ParticleVariable> particlesVariable = new List<ParticleVariable>();
		
	
	
	private ParticleSystem.MainModule main;
	
	private _Scripts.Enums.TerrainType _tag;
	
	[Serializable]
	public struct ParticleVariable
	{
		public _Scripts.Enums.TerrainType tag;
		public Color StartColor;
	}

	void Start()
	{
		// The main module is taken once in Start and reused every time the colour changes.
		main = GetComponent<ParticleSystem>().main;
		_tag = _layerDetector.TerrainType;
	}

	// Update is called once per frame
	void Update()
	{
		// The table is only searched when the terrain type changes; if no entry matches, the
		// previous colour stays.
		if (_tag != _layerDetector.TerrainType)
		{
			_tag = _layerDetector.TerrainType;
			for (int i = 0; i < particlesVariable.Count; i++)
			{
				if (particlesVariable[i].tag == _tag)
				{
					// The loop does not break, so the last matching entry wins.
					main.startColor = particlesVariable[i].StartColor;
					
				}
			}
		}
	}
}
