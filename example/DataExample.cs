using System;
using UnityEngine;

/// <summary>
/// Starts Core with the shipped DataConfig, adds one to a counter kept in the default container,
/// saves it and lists the profiles. A second run prints the next number.
/// </summary>
public static class DataExample
{
    public static void Run()
    {
        Host.LoadScene("Data");
        Core.Initialize();

        var counter = Core.Data.GetProperty<int>("counter", 0);
        Console.WriteLine("counter read: " + counter.Value);
        counter.Value++;
        Core.Data.Save("default");
        Console.WriteLine("counter saved: " + counter.Value);
        Console.WriteLine("profiles: " + string.Join(", ", Core.Data.Profiles.GetProfilesKeys()));

        Host.Quit();
    }
}
