using UnityEngine;

/// <summary>
/// Loads ProjectSettings/Layers.txt (copied beside the build): the layer names and which layers never meet.
/// </summary>
public static class ProjectSettings
{
    public static void Load()
    {
        string path = System.IO.Path.Combine(System.AppContext.BaseDirectory, "ProjectSettings", "Layers.txt");
        foreach (string line in System.IO.File.ReadAllLines(path))
        {
            string[] words = line.Split(' ');
            if (words[0] == "layer")
            {
                LayerMask.SetLayerName(int.Parse(words[1]), words[2]);
            }
            else if (words[0] == "ignore")
            {
                Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer(words[1]), LayerMask.NameToLayer(words[2]));
            }
        }
    }
}
