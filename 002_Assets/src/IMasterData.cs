/*
 * Contract to report a name, load locally or from JSON, and Delete.
 */
using UnityEngine;

public interface IMasterData
{
    string GetName();
    void LoadLocalData();
    void LoadFromJSON( string iJSONStrings );
    void Delete();
}
