/*
 * Maps layer names to codes and numbers. Fourteen built-in display names map to fixed codes, and
 * each extra name read from a shared text file, one per line, maps to itself. GetLayerNumber looks
 * a name up and appends it to the file if it is unknown. It returns 0 to 13 for built-in codes, or
 * 14 plus the name's position among the file's distinct lines.
 */
using ElmeDor.Classes;
using SpreadsheetLight;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;

namespace ElmeDor.Layers
{
    public static class Layers
    {
        /// <summary>
        /// LayersGUI holds its own copy of the same two paths, so a change here must be made there
        /// too.
        /// </summary>
        public static string _layersPath = "C:\\Users\\Public\\SharedLibrary\\Settings\\Layers.txt";
        public static string _layersFolderPath = "C:\\Users\\Public\\SharedLibrary\\Settings\\";
        public static Dictionary<string, string> GetLayers()
        {
            Dictionary<string, string> layers = new Dictionary<string, string>();
            layers.Add("Digital Video", "VideoD");
            layers.Add("Analog Video", "VideoA");
            layers.Add("Digital Audio", "AudioD");
            layers.Add("Analog Audio", "AudioA");
            layers.Add("LAN", "LAN");
            layers.Add("Control", "CTRL");
            layers.Add("Syncronization", "Sync");
            layers.Add("Power", "PWR");
            layers.Add("Fiber", "Fibre");
            layers.Add("Data", "Data");
            layers.Add("PoE", "PoE");
            layers.Add("Radio Frequency", "RF");
            layers.Add("Hybrid", "Hybrid");
            layers.Add("Intercom", "Intercom");
            // Creating the folder and an empty file on first use keeps ReadAllLines from throwing.
            if (!Directory.Exists(_layersFolderPath)) Directory.CreateDirectory(_layersFolderPath);
            if (!File.Exists(_layersPath))
            {
                File.Create(_layersPath).Close();
            }
            string[] lines = File.ReadAllLines(_layersPath);
            
            foreach (string line in lines)
            {

                try
                {
                    if (line == "") continue;
                    // A file line equal to a built-in display name, such as "LAN", is skipped, so
                    // the built-in code wins.
                    if (!layers.ContainsKey(line))
                    {
                        layers.Add(line, line);
                    }
                }
                catch { }
            }
            // A line holding a single space passes the empty check above and would otherwise
            // appear as a layer.
            layers.Remove(" ");
            layers.Remove("");
            return layers;
        }

        public static void CreateLayer(string layerName)
        {
            if (!Directory.Exists(_layersFolderPath)) Directory.CreateDirectory(_layersFolderPath);
            if (!File.Exists(_layersPath))
            {
                File.Create(_layersPath).Close();
            }
            // The name is appended without a duplicate check; readers rely on ContainsKey or
            // Distinct.
            File.AppendAllLines(_layersPath, new List<string>() { layerName });
        }

        public static int GetLayerNumber(string layerName)
        {

            // Asking for an unknown name writes it to the shared file for good, so this lookup can
            // also create a layer.
            Dictionary<string, string> layers = GetLayers();
            if (!layers.ContainsKey(layerName))
            {
                CreateLayer(layerName);
                layers = GetLayers();
            }
            string code = "";
            layers.TryGetValue(layerName, out code);
            // code can only be null here if TryGetValue found no key.
            if (code == null) return -1;

            else if (code.Equals("VideoD")) return 0;

            else if (code.Equals("VideoA")) return 1;

            else if (code.Equals("AudioD")) return 2;

            else if (code.Equals("AudioA")) return 3;

            else if (code.Equals("LAN")) return 4;

            else if (code.Equals("CTRL")) return 5;

            else if (code.Equals("Sync")) return 6;

            else if (code.Equals("PWR")) return 7;

            else if (code.Equals("Fibre")) return 8;

            else if (code.Equals("Data")) return 9;

            else if (code.Equals("PoE")) return 10;

            else if (code.Equals("RF")) return 11;

            else if (code.Equals("Hybrid")) return 12;

            else if (code.Equals("Intercom")) return 13;
            

            else
            {
                string[] text = File.ReadAllLines(_layersPath);
                List<string> list = text.Distinct().ToList();

                // Positions count every distinct line, blanks included. For example, lines
                // "Cable", "", "Lights" make "Lights" number 16.
                for (int i = 14; i < list.Count()+14; i++)
                {
                    try
                    {
                        if (code.Equals(list[i-14]))
                        {
                            return i;
                        }
                    }
                    catch
                    {
                        return 0;
                    }
                   
                }
                // A code missing from the file gets 0, the same number as Digital Video.
                return 0;
            }
        }
    }
}
