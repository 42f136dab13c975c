/*
 * Serializable data for one challenge: id, date, type and three integer parameters.
 */
using UnityEngine;
using System;

[Serializable]
public class ChallangeParams
{
  public int   id;
  public DateTime date;
  public ChallangeType type;
  public int   param1;
  public int   param2;
  public int   param3;
}
