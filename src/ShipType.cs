/*
 * Names individual ships; La_Créole and La_Estagón use accented letters, which C# allows in
 * identifiers.
 */
using UnityEngine;
public enum ShipType
{
    El_Gigante,
    HMS_Draver,
    Charlatans_Lust,
    La_Créole,
    The_Morbid_Lie,
    Santa_Sereia,
    The_Siren,
    La_Estagón,
    Gallows_Revenge,
    Flying_Dutchman,
    HMS_Victory,
    The_Hangman,
    The_Fallen_Saint,
    The_Leviathan,
    Blackbeard,
    Archangel,
    Navire_De_La_Mort,
    Red_Baron,
    Willows_Wisp,
    Neptune,
    Octavius
}
