using UnityEngine;

/// <summary>
/// Shared values, made once so coroutines and animations don't allocate them on every use.
/// </summary>
public static class PV {
    public static readonly WaitForSeconds W_P2 = new WaitForSeconds(0.2f);
    public static readonly WaitForSeconds W_P3 = new WaitForSeconds(0.3f);
    public static readonly WaitForSeconds W_P5 = new WaitForSeconds(0.5f);

    public static readonly Vector3 V_0_0_0 = new Vector3(0f, 0f, 0f);
    public static readonly Vector3 V_1_1_1 = new Vector3(1f, 1f, 1f);
    public static readonly Vector3 V_1P3_1P3_1P3 = new Vector3(1.3f, 1.3f, 1.3f);
}
