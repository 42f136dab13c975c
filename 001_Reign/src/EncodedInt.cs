/*
 * Holds an int XORed with a per-instance random key and decodes it by XORing again. The implicit
 * conversion from int only records the value, and the key is drawn lazily on the first getValue or
 * setValue. Equality, hashing, formatting and the int operators all compare decoded values.
 */
using UnityEngine;
using System;

public struct EncodedInt {

    private int xorHash;
    private int encValue;
    private int fakeValue;
    private int plainValue;
    private bool inited;

    /// <summary>
    /// Leaves inited false so that Init runs with this value on first access.
    /// </summary>
    private EncodedInt (int val) {
        xorHash = 0;
        encValue = 0;
        fakeValue = 0;
        plainValue = val;
        inited = false;
    }

    public void setValue (int val) {
        if (!inited) {
            Init (plainValue);
        }
        // Example: with key 12000, storing 5 keeps 5^12000, and getValue XORs with 12000 again to
        // return 5.
        encValue = (val ^ xorHash);
        fakeValue = (val ^ (xorHash ^ 12345));
        plainValue = val;
    }

    public int getValue () {
        if (!inited) {
            Init (plainValue);
        }
        return encValue ^ xorHash;
    }

    private void Init (int val) {
        inited = true;
        // Unity's Range excludes the upper bound, so the key falls in [10000, 1000000000) and is
        // never zero.
        xorHash = UnityEngine.Random.Range (10000, 1000000000);
        encValue = (val ^ xorHash);
        fakeValue = (val ^ (xorHash ^ 12345));
        plainValue = val;
    }

    public override string ToString () {
        return getValue ().ToString ();
    }

    public string ToString (string format) {
        return getValue ().ToString (format);
    }

    public override bool Equals (object obj) {
        if (obj == null || !(obj is EncodedInt)) {
            return false;
        }
        return getValue () == ((EncodedInt) obj).getValue ();
    }

    public bool Equals (EncodedInt p) {
        if ((object) p == null) {
            return false;
        }
        return getValue () == p.getValue ();
    }

    public override int GetHashCode () {
        return getValue ();
    }

    public static implicit operator EncodedInt (int value) {
        return new EncodedInt (value);
    }

    public static bool operator == (EncodedInt v1, int v2) {
        return v1.getValue () == v2;
    }

    public static bool operator != (EncodedInt v1, int v2) {
        return (v1.getValue () == v2) == false;
    }

    public static bool operator == (int v1, EncodedInt v2) {
        return v1 == v2.getValue ();
    }

    public static bool operator != (int v1, EncodedInt v2) {
        return (v1 == v2.getValue ()) == false;
    }
}
