/*
 * Two value wrappers keep a float or an int stored as the value plus a random int key, chosen anew
 * on every write, and subtract the key on every read. Implicit conversions let them stand in for
 * float and int. Arithmetic other than + and all comparisons therefore run on the converted plain
 * values. Test logs a few such expressions.
 */
using UnityEngine;

public struct ProtectedFloat
{
    /// <summary>
    /// Used only if Random.Range returns 0 twice in a row.
    /// </summary>
    static int BackupSeed = 1126297562;

    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    int secretKey;
    double val;

    private int Seed
    {
        get { return secretKey; }
        set { secretKey = value; }
    }

    void SetRandomSeed(float val)
    {
        // A fresh key on each write; a zero is retried once, then replaced by a value derived from
        // the fallback and the written value.
        int _secretKey = Random.Range(int.MinValue, int.MaxValue);
        if (_secretKey == 0)
        {
            _secretKey = Random.Range(int.MinValue, int.MaxValue);
            if (_secretKey == 0)
            {
                _secretKey = (BackupSeed + (BackupSeed % (int)val));
            }
        }
        Seed = _secretKey;
    }

    public float Value
    {
        get
        {
            // Reading subtracts the key; the cast narrows the double result to float.
            return (float)(this.val - Seed);
        }
        set
        {
            SetRandomSeed(value);
            this.val = Seed + value; ;
        }
    }

    public static implicit operator ProtectedFloat(float val)
    {
        ProtectedFloat retPro = new ProtectedFloat();
        retPro.Value = val;
        return retPro;
    }
    public static implicit operator float(ProtectedFloat prot)
    {
        return prot.Value;
    }

    /// <summary>
    /// Lets a wrapper be assigned straight to a string, giving the unwrapped value's ToString.
    /// </summary>
    public static implicit operator string(ProtectedFloat prot)
    {
        return prot.Value.ToString();
    }

    /// <summary>
    /// Adds the unwrapped values and stores the sum under a new key.
    /// </summary>
    public static ProtectedFloat operator + (ProtectedFloat a, ProtectedFloat b)
    {
        ProtectedFloat c = new ProtectedFloat();
        c.Value = a.Value + b.Value;
        return c;
    }

    public override string ToString()
    {
        return Value.ToString();
    }

    public override int GetHashCode()
    {
        return (int)val;
    }

    /// <summary>
    /// Subtraction and comparisons here go through the implicit float conversion, since only + is
    /// defined on the struct.
    /// </summary>
    public static void Test()
    {
        ProtectedFloat test1 = 5.1f;
        ProtectedFloat test2 = 6.2f;

        ProtectedFloat test3 = test1 + test2;
        float test4 = test1 + test2;

        float test5 = test1 - test2;
        ProtectedFloat test6 = test1 - test2;

        Debug.Log(string.Format("a: {0} b: {1}", test1.val, test2.val));
        Debug.Log(string.Format("a+b: {0}", test3));
        Debug.Log(string.Format("a+b: {0}", test4));
        Debug.Log(string.Format("a-b: {0}", test1 - test2));
        Debug.Log(string.Format("a-b: {0}", test5));
        Debug.Log(string.Format("a-b: {0}", test6));
        Debug.Log(string.Format("a>b: {0}", test1 >= test2));
        Debug.Log(string.Format("a>=b: {0}", test1 > test2));
        Debug.Log(string.Format("5.3>=5.3: {0}", 5.3f >= 5.3f));
    }
}
public struct ProtectedInt
{
    static int BackupSeed = 305442302;

    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    int secretKey;
    long val;

    private int Seed
    {
        get { return secretKey; }
        set { secretKey = value; }
    }

    void SetRandomSeed(int val)
    {
        int _secretKey = Random.Range(int.MinValue, int.MaxValue);
        if (_secretKey == 0)
        {
            _secretKey = Random.Range(int.MinValue, int.MaxValue);
            if (_secretKey == 0)
            {
                _secretKey = (BackupSeed + (BackupSeed % val));
            }
        }
        Seed = _secretKey;
    }

    public int Value
    {
        get
        {
            return (int)(this.val - Seed);
        }
        set
        {
            SetRandomSeed(value);
            // Seed + value is int arithmetic and can wrap before widening to long. Without
            // overflow checking, the getter's narrowing cast keeps the low 32 bits, which gives
            // value back.
            this.val = Seed + value; ;
        }
    }

    public static implicit operator ProtectedInt(int val)
    {
        ProtectedInt retPro = new ProtectedInt();
        retPro.Value = val;
        return retPro;
    }
    public static implicit operator int(ProtectedInt prot)
    {
        return prot.Value;
    }

    public static implicit operator string(ProtectedInt prot)
    {
        return prot.Value.ToString();
    }

    public static ProtectedInt operator +(ProtectedInt a, ProtectedInt b)
    {
        ProtectedInt c = new ProtectedInt();
        c.Value = a.Value + b.Value;
        return c;
    }

    public override string ToString()
    {
        return Value.ToString();
    }

    /// <summary>
    /// Same checks as the float Test, through the int conversion.
    /// </summary>
    public static void Test()
    {
        ProtectedInt a = 5;
        ProtectedInt b = 6;

        ProtectedInt c = a + b;
        int d = a + b;

        int e = a - b;
        ProtectedInt f = a - b;

        Debug.Log(string.Format("a: {0} b: {1}", a.val, b.val));
        Debug.Log(string.Format("a+b: {0}", c));
        Debug.Log(string.Format("a+b: {0}", d));
        Debug.Log(string.Format("a-b: {0}", a - b));
        Debug.Log(string.Format("a-b: {0}", e));
        Debug.Log(string.Format("a-b: {0}", f));
        Debug.Log(string.Format("a>b: {0}", a >= b));
        Debug.Log(string.Format("a>=b: {0}", a > b));
        Debug.Log(string.Format("5>=5: {0}", 5 >= 5));
    }
}
