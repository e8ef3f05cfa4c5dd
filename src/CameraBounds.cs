/*
 * Holds the four edges of a camera area (roof, floor, left wall and right wall) as serializable
 * floats. An all-zero set stands for "no bounds": isEmpty tests for it, and Empty builds a fresh
 * all-zero instance on each call.
 */
using System;
using UnityEngine;

[Serializable()]
public class CameraBounds
{
    public float roof;
    public float floor;
    public float leftWall;
    public float rightWall;

    // constructor
    public CameraBounds(float r, float f, float lw, float rw)
    {
        roof = r;
        floor = f;
        leftWall = lw;
        rightWall = rw;
    }


    // 'static' like variables and functions
    // Used to represent an empty camera bounds object
    public bool isEmpty
    {
        get
        {
            if (roof == 0f && floor == 0f && leftWall == 0f && rightWall == 0f)
                return true;
            return false;
        }
    }

    public static CameraBounds Empty
    {
        get
        {
            CameraBounds cb = new CameraBounds (0f, 0f, 0f, 0f);
            return cb;
        }
    }
}
