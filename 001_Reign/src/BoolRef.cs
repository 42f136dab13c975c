/*
 * Wraps a bool in a class so holders can share one mutable value.
 */
using UnityEngine;

public class BoolRef {
    public bool val;
}
