/*
 * Serializable factions, with None first and then pirates and five nations.
 */
using System;

[Serializable]
public enum FactionType
{
    None,
    Pirate,
    Spanish,
    Portuguese,
    Dutch,
    British,
    French
}
