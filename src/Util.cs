/*
 * Static helpers: a table-based character substitution, weighted random picks, transform hierarchy
 * walks, a signed angle, time and ordinal formatting, and reading HTTP status codes from WWW
 * responses.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public static class Util
{
   public static string Rot39(string input)
   {
      string alpha = "QDXkW<_(V?cqK.lJ>-*y&zv9prf8biYCFeMxBm6ZnG3H4OuS1UaI5TwtoA#Rs!,7d2@L^gNhj)EP$0";
      // Null becomes an empty string. Characters not in the table pass through unchanged, and
      // others move 39 places along it. Applying the function twice shifts an index by 78, which
      // the modulus wraps back to where it started.
      char[] chars = (input ?? string.Empty).ToCharArray();
      for (var i = 0; i < chars.Length; i++)
      {
	 int index = alpha.IndexOf(chars[i]);
	 chars[i] = (index < 0) ? chars[i] : alpha[(index + 39) % 78];
      }
      return new string(chars);
   }

   public static T WeightedChoice<T>(float[] weights, T[] choices)
   {
      // Weights {1, 3} total 4. A draw of 2.5 passes the running sum 1, then falls within 4, so
      // choices[1] is returned. choices needs at least as many entries as weights.
      float totalWeight = 0;
      foreach (float f in weights)
      {
	 totalWeight += f;
      }
      float choice = UnityEngine.Random.Range(0f, totalWeight);
      totalWeight = 0;
      for (var i = 0; i < weights.Length; ++i)
      {
	 totalWeight += weights[i];
	 if (choice <= totalWeight)
	    return choices[i];
      }
      // Reached when no running sum covers the draw, or when weights is empty.
      return choices[0];
   }

   public static void SetLayerRecursively(this GameObject obj, int newLayer)
   {
      if (null == obj) return;

      // Extension method: sets the layer on obj and then on every descendant, depth first.
      obj.layer = newLayer;

      foreach (Transform child in obj.transform)
      {
	 if (null == child) continue;
	 SetLayerRecursively(child.gameObject, newLayer);
      }
   }

   public static float AngleSigned(Vector3 v0, Vector3 v1, Vector3 n)
   {
      // The signed angle in degrees, from -180 to 180, is positive when v0×v1 points along n. For
      // example, v0 = right, v1 = forward and n = up gives -90.
      return Mathf.Atan2(
      Vector3.Dot(n, Vector3.Cross(v0, v1)),
      Vector3.Dot(v0, v1)) * Mathf.Rad2Deg;
   }

   public static Transform FindChildRecursive(Transform transform, string name)
   {
      // Depth-first: each child's name is checked before its subtree is searched, so a match deep
      // under an earlier child wins over a later sibling. Returns null when nothing matches.
      if (transform.name == name) return transform;

      Transform result = null;
      foreach (Transform child in transform)
      {
	 if (child.name == name)
	 {
	    result = child;
	    return result;
	 }

	 if (child.childCount > 0)
	 {
	    result = FindChildRecursive(child, name);
	    if (result) return result;
	 }
      }
      return result;
   }

   public static void GetTransformList(Transform transform, List<Transform> tList)
   {
      // Post-order: children are added before their parent and the root goes last. The list is
      // appended to, not cleared.
      foreach (Transform child in transform)
      {
	 GetTransformList(child, tList);
      }
      tList.Add(transform);
   }
   
   public static string TimeToString(float time, bool includeHour = true)
   {
      string ret = string.Empty;
      // Non-positive time gives "0:00" in both modes. Otherwise 3725 s formats as 1:02:05 with
      // hours, or 62:05 without.
      if (time <= 0)
      {
	 ret = "0:00";
      }
      else if (!includeHour)
      {
	 int mins = Mathf.FloorToInt(time/60);
	 int secs = Mathf.FloorToInt(time)%60;
	 ret = mins.ToString()+":"+secs.ToString().PadLeft(2, '0');
      }
      else if( includeHour )
      {
	 int hrs = Mathf.FloorToInt(time/(60*60));
	 int mins = Mathf.FloorToInt(time)%(60*60) / 60;
	 int secs = Mathf.FloorToInt(time)%(60);
	 ret = hrs.ToString()+":"+mins.ToString().PadLeft(2, '0')+":"+secs.ToString().PadLeft(2, '0');
      }
      
      return ret;
   }

   public static string OrdinalSuffix(this int number)
   {
      int ones = number % 10;
      int tens = number % 100;
      // The 11, 12 and 13 endings take "th", so 21 gives 21st and 112 gives 112th.
      if (ones == 1  && tens != 11)
      {
	 return string.Format("{0}st", number);
      }
      else if (ones == 2  && tens != 12)
      {
	 return string.Format("{0}nd", number);
      }
      else if (ones == 3  && tens != 13)
      {
	 return string.Format("{0}rd", number);
      }
      else
      {
	 return string.Format("{0}th", number);
      }
   }

   // returns HTTP response code from WWW request. or 0 if it's missing.
   public static int GetResponseCode(WWW request)
   {
      int result = 0;
      if (request.responseHeaders == null)
      {
	 Debug.LogError("no response headers.");
      }
      else
      {
	 if (!request.responseHeaders.ContainsKey("STATUS"))
	 {
	    Debug.LogError("response headers has no STATUS.");
	 }
	 else
	 {
	    // The STATUS header holds the raw status line; any missing piece is logged and the result
	    // stays 0.
	    result = ParseResponseCode(request.responseHeaders["STATUS"]);
	 }
      }
      return result;
   }

   // returns HTTP response code from raw HTTP status line.
   private static int ParseResponseCode(string statusLine)
   {
      int result = 0;
      // A line like "HTTP/1.1 404 Not Found" splits into at least three parts, and the second part
      // gives 404. A failed parse leaves 0.
      string[] components = statusLine.Split(' ');
      if (components.Length < 3)
      {
	 Debug.LogError("invalid response status: " + statusLine);
      }
      else
      {
	 if (!(int.TryParse(components[1], out result)))
	 {
	    Debug.LogError("invalid response code: " + components[1]);
	 }
      }
      return result;
   }
}
