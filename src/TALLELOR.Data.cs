/*
 * Declares shared enums for motion axes, a two-position state and display modes, plus callback
 * delegates taking zero to three arguments.
 */
using UnityEngine;

public enum MotionAxis
{
  X,
  Y,
  Z
};

public enum TwoPostState
{
  Closed,
  Open,
  Pumping
};

public enum DisplayState
{
  Idle,
  Flow,
  Parts,
  Menu,
  Info
};

public delegate void Callback();
public delegate void Callback<T>(T arg1);
public delegate void Callback<T, U>(T arg1, U arg2);
public delegate void Callback<T, U, V>(T arg1, U arg2, V arg3);
