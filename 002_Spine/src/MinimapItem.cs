/*
 * Fills one minimap entry from a package record and turns a click on it into a world map reload
 * for that package. Locked packages show a lock icon and get no collider, while unlocked ones show
 * earned stars out of three per level. A click sets the shared current package and its first
 * level, then loads whichever of the two world map scenes isn't active. UpdateItem must run before
 * any click, since the click reads the package it stored.
 */
using System;
using PriveLio;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MinimapItem : BMRecycler
{
    public static Action<string> onClickMinimapTheme;

    public tk2dSprite mapImage;
    public tk2dTextMesh packageName;
    public tk2dTextMesh levelLastNumber;

    public tk2dTextMesh starCount;

    public GameObject lockIcon;
    public GameObject starRoot;
    public GameObject curIcon;
    public BoxCollider boxCollider;

    private Data.Package package;
    
    public void UpdateItem(Data.Package _package)
    {
        package = _package;

        if (!package.record.locked)
        {
            lockIcon.SetActive(false);
            starRoot.SetActive(true);
            starCount.text = string.Format("{0}/{1}", package.StarCount(), package.levels.Length * 3);
            boxCollider.enabled = true;
        }
        else
        {
            lockIcon.SetActive(true);
            starRoot.SetActive(false);
            boxCollider.enabled = false;
        }
        
        // Shows the last level's levelNumber plus one, so a last levelNumber of 19 shows "20"; an
        // empty levels array would throw here.
        levelLastNumber.text = string.Format("{0}", package.levels[package.levels.Length-1].levelNumber + 1);
        levelLastNumber.Commit();
        
        // Index modulo 4 cycles four images: index 5 gives "minimap_02".
        mapImage.spriteName = string.Format("minimap_{0:D2}", package.index % 4 + 1);

        curIcon.SetActive(package.index == WorldMapSceneHandler.packageIndex);

        // With the cheat profile, locked packages stay clickable.
        if (Profile.IsEnableCheat)
        {
            boxCollider.enabled = true;
        }

        packageName.text = package.name;
        packageName.Commit();
    }

    void OnClickButton(tk2dUIItem item)
    {
        // Turning the collider off stops a second click from starting another scene change.
        boxCollider.enabled = false;
        ChangeTheme(package.index);
    }

    void ChangeTheme(int newPackageIndex)
    {
        Scene.Lock();
        
        UnityEngine.SceneManagement.Scene curScene = SceneManager.GetActiveScene();
        Debug.Log("Active scene is '" + curScene.name + "'.");
        DataContainer<Data.Root>.Data.currentPackage = DataContainer<Data.Root>.Data.packages[newPackageIndex];
        DataContainer<Data.Root>.Data.currentLevel = DataContainer<Data.Root>.Data.currentPackage.levels[0];

        var data = new object[] { newPackageIndex, false, false, 0 };
        // Alternating between two scenes means the target always differs from the active scene.
        if (curScene.name.Equals("WorldMapScene1"))
        {
            Scene.ChangeUnityScene("WorldMapScene2", "WorldMapScene", data, "Loading");
        }
        else
        {
            Scene.ChangeUnityScene("WorldMapScene1", "WorldMapScene", data, "Loading");
        }
        
    }
}
