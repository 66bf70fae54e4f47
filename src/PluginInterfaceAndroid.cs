/*
 * Empty Android subclass that PluginInterface.Instance creates and returns as its singleton.
 */
using UnityEngine;

public class PluginInterfaceAndroid : PluginInterface
{
}
