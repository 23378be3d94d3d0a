/*
 * Asset that holds the list of offer packs, read through an indexer and a Length property.
 */
using System;
using UnityEngine;

[CreateAssetMenu(fileName = "SpecialOfferData", menuName = "SpecialOfferData")]
public class SpecialOfferData : ScriptableObject
{
  [SerializeField]
  private OfferPackData[] list;

  public OfferPackData this[int index] {
    get => this.list[index];
    set => this.list[index] = value;
  }

  public int Length => this.list.Length;
}

/// <summary>
/// Pairs an offer's image with the purchase used to look up its price.
/// </summary>
[Serializable]
public class OfferPackData
{
  public Sprite sprite;
  public Purchase purchase;
}
