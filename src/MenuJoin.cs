/*
 * Adds nothing to Menu, so only the base open and close apply.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuJoin : Menu {
}
