using UnityEngine;

/// <summary>
/// Allows to show enums as flags in Inspector.
/// </summary>
public class EnumFlagsAttribute : PropertyAttribute
{

}
