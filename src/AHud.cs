/*
 * Base of the in-game HUD parts (levels, moves, quit button, scrollables). It is an actor that the
 * game manager updates explicitly, so a HUD part keeps updating from its owner even while the rest
 * of the HUD is hidden. Subclasses extend Awake and ExplicitUpdate.
 */
using UnityEngine;


public class AHud : AActor
{
}
