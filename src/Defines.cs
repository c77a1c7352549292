/// <summary>
/// Holds one compile-time constant: the module name string COSI.
/// </summary>
internal struct Defines {
	public const string ModuleName = "COSI";
}
