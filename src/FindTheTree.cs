/*
 * Finds the tree instance nearest to a world hit point and reports it through the stored callback.
 * CountTheDist turns each tree's normalized position into world space by scaling it with the
 * terrain size and adding the terrain position, keeps the smallest squared distance, then passes
 * the real distance, world position, array index and prototype index to the callback.
 */
using UnityEngine;
using System;

[Serializable]
public class FindTheTree {
    private distance CallBack;
    private TreeInstance[] Trees;
    private Vector3 Size;
    private Vector3 TerrainPos;
    private Vector3 hitPos;
    public FindTheTree(TreeInstance[] trees,Vector3 size,Vector3 Terrainpos,Vector3 pos,distance callback)
    {
        CallBack = callback;
        Trees = trees;
        Size = size;
        TerrainPos = Terrainpos;
        hitPos = pos;
    }
    public void CountTheDist() {
        float Distanece = 10000000;
        Vector3 POS = new Vector3(0,0,0);
        bool NawEnd = false;
        int TheTree = 0;
        int PrototypeIndex = -1;
        float nawDistane = 0.0f;
        Vector3 newPos = new Vector3(0, 0, 0);
        for (int n = 0; n < Trees.Length; n++){
            newPos = Vector3.Scale(Trees[n].position, Size) + TerrainPos;
            nawDistane = (newPos - hitPos).sqrMagnitude;
            if (nawDistane < Distanece)
            {
                TheTree = n;
                Distanece = nawDistane;
                POS = newPos;
                PrototypeIndex = Trees[n].prototypeIndex;
            }
            if ((n+1) == Trees.Length){
                NawEnd = true;
            }
        }
        if (NawEnd){
            Distanece = Mathf.Sqrt(Distanece);
            // A nearest tree more than 5 units away is reported with prototype index -1; with an
            // empty tree array the callback is never invoked.
            if (Distanece > 5){
                PrototypeIndex = -1;
            }
            CallBack(Distanece,POS, TheTree,PrototypeIndex);
        }
    }
}
