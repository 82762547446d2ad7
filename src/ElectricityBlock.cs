/*
 * After the base Item update on each physics step, checks every active NpcCar's bounds against
 * this block. Each car that overlaps it is made to use this item's type.
 */
using IceEngine.Utils;
using System;
using UnityEngine;

public class ElectricityBlock : Item
{
    public float[] GEN_X;
    public ElectricityBlock()
        : base()
    {
    }
    public override void FixedUpdate()
    {
        base.FixedUpdate();
        if (NpcCar.ActiveCars.Count > 0)
        {
            foreach (NpcCar car in NpcCar.ActiveCars.Values)
            {
                if (_collider.bounds.Intersects(car.GetBounds()))
                {
                    car.UseItem(this.Type);
                }
            }
        }
    }
    protected override void OnHit()
    {
    }

    public override void SetPos(Vector3 pos)
    {
        // Picks a random x from GEN_X, or 0 when GEN_X is empty, and repeats until x lies within
        // the current scene's boundWidth on either side.
        do
        {
            pos.x = GEN_X.Length > 0 ? GEN_X[UnityEngine.Random.Range(0, GEN_X.Length)] : 0;
        }
        while (pos.x > Scene.CurScene.boundWidth || pos.x < -Scene.CurScene.boundWidth);

        base.SetPos(pos);
    }
}
