/*
 * Stores a scene's name, path and build index as a serializable value that Unity can save. Its
 * setters are private, so the values come from serialization.
 */
using UnityEngine;

[System.Serializable]
public struct SceneReference
{
    [UnityEngine.SerializeField] private string m_Name;
    [UnityEngine.SerializeField] private string m_Path;
    [UnityEngine.SerializeField] private int m_BuildIndex;

    public string name
    {
        get { return m_Name; }
        private set { m_Name = value; }
    }

    public string path
    {
        get { return m_Path; }
        private set { m_Path = value; }
    }

    public int buildIndex
    {
        get { return m_BuildIndex; }
        private set { m_BuildIndex = value; }
    }

    public bool isInBuild
    {
        // Any negative build index counts as not being in the build.
        get { return buildIndex >= 0; }
    }
}
