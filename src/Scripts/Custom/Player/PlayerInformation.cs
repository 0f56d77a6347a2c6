using UnityEngine;

public static class PlayerInformation
{
    //Attributes identifying Player
    public static string PlayerName = "";
}
