using UnityEngine;

// custom attribute for enum flags
public class EnumFlagsAttribute : PropertyAttribute 
{}
