/*
 * Supplies the two DLL file names that BaseDllPack tries in turn, x86 first and then x64.
 */
using UnityEngine;

/// メイン連携
public class MainDllPack : BaseDllPack
{
    /// コンストラクタ
    public MainDllPack()
        : base()
    {
    }

    //================================================================================================================//

    /// x86 dllファイル名
    protected override string module_name_x86
    {
        // BaseDllPack's constructor reads these overrides before this class's constructor body
        // runs, so they must not depend on instance state.
        get { return "cm3d2_x86.dll"; }
    }

    /// x64 dllファイル名
    protected override string module_name_x64
    {
        get { return "cm3d2_x64.dll"; }
    }
}
