/*
 * Holds menu text keys as public static string fields on a component that has no other members.
 * Each value is the same string as its field name.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

public class MenuTextKeys : MonoBehaviour
{
  public static string profileKey1 = "profileKey1";
  public static string profileKey2 = "profileKey2";
  public static string profileKey3 = "profileKey3";
  public static string profileKey4 = "profileKey4";
  public static string profileKey5 = "profileKey5";

  public static string collectionKey1 = "collectionKey1";
  public static string scanKey1 = "scanKey1";
  public static string challengeKey1 = "challengeKey1";
  public static string rankingKey1 = "rankingKey1";
  public static string taleKey1 = "taleKey1";
  public static string shopKey1 = "shopKey1";
  public static string deckEditKey1 = "deckEditKey1";
}
