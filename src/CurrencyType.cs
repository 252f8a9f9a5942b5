/// <summary>
/// A currency inserted before IAPCurrency would renumber it in stored values.
/// </summary>
public enum CurrencyType
{
	HardCurrency,	//Rubies
	SoftCurrency,	//Doubloons / Gold
	IAPCurrency		//GBP/USD
}
