/*
 * Property attribute that stores one read-only text string given at construction.
 */
using UnityEngine;

public class TooltipAttribute : PropertyAttribute {
	public readonly string text;

	public TooltipAttribute(string text) {
		this.text = text;
	}
}
