/*
 * Turns game IDs into display text. Location IDs become localized place names, and faction types
 * become randomly assembled ship names. GetLocationName maps each listed ID to an English name,
 * looks it up under the "General/" localization key and uppercases island names. GetRandomShipName
 * picks a ShipNamesList subclass by faction and asks it for a name. Each subclass only fills three
 * word arrays, and the shared base draws one word from each and joins them. Nothing is cached:
 * every call builds a fresh list object and refills its arrays.
 */
using UnityEngine;

public class GetGameplayNames
{
	#region LocationNames
	/// <summary>
	/// Settlements and the hub keep the translation's own casing; only the three island cases set
	/// isUpperCased.
	/// </summary>
	public static string GetLocationName (LocationID locationID)
	{
		string name = string.Empty;
		bool isUpperCased = false;
		switch (locationID) {
		case LocationID.Hub:
			name = "Araya Bay";
			break;
		case LocationID.Settlement_Havanna:
			name = "Havana";
			break;
		case LocationID.Settlement_Trinidad:
			name = "Trinidad";
			break;
		case LocationID.Settlement_FloridaKeys:
			name = "Florida Keys";
			break;
		case LocationID.Settlement_Nassau:
			name = "Nassau";
			break;
		case LocationID.Settlement_Jeremie:
			name = "Port Jeremie";
			break;
		case LocationID.Settlement_ClarenceTown:
			name = "Clarence Town";
			break;
		case LocationID.Settlement_PortAuPrince:
			name = "Port-au-Prince";
			break;
		case LocationID.Settlement_Tortuga:
			name = "Tortuga";
			break;
		case LocationID.Settlement_SantaClara:
			name = "Santa Clara";
			break;
		case LocationID.Settlement_TurkIslands:
			name = "Turk Islands";
			break;
		case LocationID.Settlement_SanJuan:
			name = "San Juan";
			break;
		case LocationID.Settlement_CaymanIslands:
			name = "Cayman Islands";
			break;
		case LocationID.Settlement_Batabano:
			name = "Batabano";
			break;
		case LocationID.Settlement_St_Augustine:
			name = "St. Augustine";
			break;
		case LocationID.Settlement_Tobago:
			name = "Tobago";
			break;
		case LocationID.Settlement_New_Providence:
			name = "New Providence";
			break;
		case LocationID.Settlement_Old_Providence:
			name = "Old Providence";
			break;
		case LocationID.Settlement_NorthPole:
			name = "North Pole";
			break;
        case LocationID.Settlement_Grenada:
            name = "Grenada";
            break;
		case LocationID.Island_Cuba:
			name = "Cuba";
			isUpperCased = true;
			break;
		case LocationID.Island_Florida:
			name = "Florida";
			isUpperCased = true;
			break;
		case LocationID.Island_Jamaica:
			name = "Jamaica";
			isUpperCased = true;
			break;
		}
		// The English name serves only as the key suffix, and the displayed text comes from the
		// localization table; for example, Island_Cuba looks up "General/Cuba".
		string translatedName = I2.Loc.ScriptLocalization.Get ("General/" + name);
		if (isUpperCased) {
			// Uppercasing happens after translation, so island names are capitalized in every
			// language, and ToUpper without arguments follows the current culture.
			translatedName = translatedName.ToUpper ();
		}
		return translatedName;
	}
	#endregion LocationNames

	#region Shipnames
	/// <summary>
	/// Faction defaults to None, so a call with no argument returns the fixed "No Faction!" text,
	/// which is not localized.
	/// </summary>
	public static string GetRandomShipName (FactionType Faction = FactionType.None)
	{
		string shipName = string.Empty;

		switch (Faction) {
		case FactionType.None:
			shipName = "No Faction!";
			break;
		case FactionType.Pirate:
			shipName = new PirateShipNamesList ().GenerateName ();
			break;
		case FactionType.Spanish:
			shipName = new SpanishShipNamesList ().GenerateName ();
			break;
		case FactionType.Portuguese:
			shipName = new PortugueseShipNamesList ().GenerateName ();
			break;
		case FactionType.Dutch:
			shipName = new DutchShipNamesList ().GenerateName ();
			break;
		case FactionType.British:
			shipName = new BritishShipNamesList ().GenerateName ();
			break;
		case FactionType.French:
			shipName = new FrenchShipNamesList ().GenerateName ();
			break;
		// Any faction value without its own case falls back to the same text as None.
		default:
			shipName = "No Faction!";
			break;
		}

		return shipName;
	}

	/// <summary>
	/// Template for the faction name pools. Subclasses only supply the three arrays and
	/// GenerateName does the drawing, so every array must be non-empty once SetNames has run.
	/// </summary>
	public abstract class ShipNamesList
	{
		protected string[] NamePrimary;
		protected string[] NameSecondary;
		protected string[] NameTertiary;

		protected abstract void SetNames ();

		public string GenerateName ()
		{
			// The arrays are filled on each call, so a list object can be used right after
			// construction.
			SetNames ();
			string a, b, c;
			GetName (out a, out b, out c);
			// The pieces are joined with no separator, and the trailing space on the first two
			// pieces supplies the spacing; for example, "The " + "Salty " + "Wolf" gives "The
			// Salty Wolf".
			return a + b + c;
		}

		void GetName (out string primaryName, out string secondaryName, out string tertiaryName)
		{
			// The integer overload of Random.Range excludes its upper bound, so each index from 0
			// to Length - 1 can be drawn with equal chance.
			primaryName = NamePrimary [Random.Range (0, NamePrimary.Length)];
			secondaryName = NameSecondary [Random.Range (0, NameSecondary.Length)];
			tertiaryName = NameTertiary [Random.Range (0, NameTertiary.Length)];
		}
	}

	public class PirateShipNamesList : ShipNamesList
	{
		protected override void SetNames ()
		{
			NamePrimary = new string[] {
				"The "
			};

			// The empty entry makes one draw in eight skip the adjective, giving names such as
			// "The Wolf". With the single opening word, this pool yields 70 names with an
			// adjective and 10 plain ones.
			NameSecondary = new string[] {
				"Golden ", "Ghostly ", "Howling ", "Salty ", "Dirty ", "Wandering ", "Thirsty ", string.Empty
			};

			NameTertiary = new string[] {
				"Dragon", "Galleon", "Plague", "Sea-Dog", "Demon", "Hangman", "Doom", "Wolf", "Skull", "Chaos"
			};
		}
	}

	public class SpanishShipNamesList : ShipNamesList
	{
		protected override void SetNames ()
		{
			// Five openings, nine given names and nine endings give 405 possible Spanish names.
			NamePrimary = new string[] {
				"Santa ", "La ", "Dama ", "Señora ", "Nuestra "
			};

			NameSecondary = new string[] {
				"Sofia ", "Maria ", "Valeria ", "Esmeralda ", "Isabella ", "Camila ", "Regina ", "Ana ", "Diana "
			};

			NameTertiary = new string[] {
				"de la Rosa", "del Mar", "Belladonna", "Gloriosa", "Ardiente", "de los Cielos", "Ilustrado", "de Andalusia", "la Hermosa"		
			};
		}
	}

	public class BritishShipNamesList : ShipNamesList
	{
		protected override void SetNames ()
		{
			// "HMS " fills three of the six slots, so half of all British names start with it.
			NamePrimary = new string[] {
				"HMS ", "HMS ", "HMS ", "Lord ", "Saint ", "King "
			};

			NameSecondary = new string[] {
				"Edward ", "Andrew ", "James ", "Henry ", "Charles ", "Edgar ", "Rupert ", "John ", "William ", "George ", "Joseph "
			};

			// Ordinals and epithets follow the given name directly, as in "King " + "George " +
			// "III".
			NameTertiary = new string[] {
				"I", "II", "III", "the Great", "the Merciless", "of Portsmouth", "the Victorious", "of Glasgow", "of Dundee", "of Newcastle"		
			};
		}
	}

	public class FrenchShipNamesList : ShipNamesList
	{
		protected override void SetNames ()
		{
			// The single opening word with nine given names and eight endings gives 72 possible
			// French names.
			NamePrimary = new string[] {
				"Le "
			};
			
			NameSecondary = new string[] {
				"Maxime ", "Antoine ", "Mathis ", "Clément ", "Valentin ", "Victor ", "Gaspard ", "Léo ", "Louís "		
			};
			
			NameTertiary = new string[] {
				"Glorieux", "Vigoureux", "Vaillant", "Imparable", "Royal", "de Toulon", "de Bordeaux", "de Marseille"			
			};
		}
	}

	public class PortugueseShipNamesList : ShipNamesList
	{
		protected override void SetNames ()
		{
			// Five openings, ten given names and seven endings give 350 possible Portuguese names.
			NamePrimary = new string[] {
				"Senhora ", "Senhorita ", "Princesa ", "Rainha ", "La "		
			};
			
			NameSecondary = new string[] {
				"Adriana ", "Calista ", "Catarina ", "Daniela ", "Emilia ", "Amanda ", "Anabela ", "Lúcia ", "Paulina ", "Sonia "		
			};
			
			NameTertiary = new string[] {
				"o Radiante", "o Espantosa", "Silenciosa", "o Ascendeu", "Real", "de Lisboa", "o Explorador"			
			};
		}
	}
	public class DutchShipNamesList : ShipNamesList
	{
		protected override void SetNames ()
		{
			// Three titles, seven given names and nine endings give 189 possible Dutch names.
			NamePrimary = new string[] {
				"Baron ", "Koning ", "Hertog "	
			};
			
			NameSecondary = new string[] {
				"Willem ", "Hans ", "Reuben ", "Hendrik ", "Rutger ", "Dedrick ", "Michiel "	
			};
			
			NameTertiary = new string[] {
				"van Dyke", "de Grote", "de Stralende", "de Jager", "de Ongeslagen", "de Moedige", "van Nassau", "de Ruyter", "van Aldenburg"	
			};
		}
	}
	#endregion Shipnames
}
