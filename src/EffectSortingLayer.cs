/*
 * At start, gives the renderer of every ParticleSystem on this object and its children the
 * configured sorting layer name and order, so the particles draw in that layer.
 */
using UnityEngine;
using System;

// particle system object in the hierarchy 
public class EffectSortingLayer : MonoBehaviour 
{
	public string SortingLayerName = "Default";
	public int OrderInLayer = 0;	
	
	// Use this for initialization
	void Start () 
	{
		ParticleSystem[] newarray;
		// The predicate accepts every element, so the array holds all particle systems found under
		// this object.
		newarray = Array.FindAll(this.GetComponentsInChildren<ParticleSystem>(), delegate(ParticleSystem obj)
		{
			return true;
		});
		foreach (ParticleSystem obj in newarray)
		{
			obj.renderer.sortingLayerName = SortingLayerName;
			obj.renderer.sortingOrder = OrderInLayer;
		}
	}
}
