/*
 * Declares the CreateMesh callback type, which takes a GameObject and a folder path string.
 */
using LitJson;
using UnityEngine;

/// <summary>
/// Callback type that takes a GameObject and a folder path string.
/// </summary>
public delegate void CreateMesh(GameObject mesh, string folderPatch);
