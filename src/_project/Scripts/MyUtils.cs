/*
 * Static helpers: a Fisher–Yates shuffle of a GameObject array, and two formatters that turn
 * seconds and metres into display strings.
 */
using System.Globalization;
using UnityEngine;

public static class MyUtils
{
    // a shuffled copy
    public static GameObject[] shuffledGameObjects(GameObject[] lista)
    {
        GameObject[] sekoitettu = (GameObject[])lista.Clone();
        for (int t = 0; t < sekoitettu.Length; t++)
        {
            GameObject tmp = sekoitettu[t];
            // Swaps slot t with a random slot from t to the last, so each ordering is equally
            // likely.
            int r = Random.Range(t, sekoitettu.Length);
            sekoitettu[t] = sekoitettu[r];
            sekoitettu[r] = tmp;
        }
        return sekoitettu;
    }

    // MM:SS.hh
    public static string floatToTimecodeString(float aika)
    {
        // Rounds to whole hundredths first: 75.126 s gives 7513, shown as 01:15.13.
        int sadasosat = (int)Mathf.Round(aika * 100f);
        return string.Format("{0:00}:{1:00}.{2:00}", sadasosat / 6000, (sadasosat / 100) % 60, sadasosat % 100);
    }

    // "850 M", from 1000 m "1.25 KM"
    public static string formattedDistance(float metrit)
    {
        if (metrit < 1000f) { return Mathf.Round(metrit) + " M"; }
        return (metrit / 1000f).ToString("0.00", CultureInfo.InvariantCulture) + " KM";
    }
}
