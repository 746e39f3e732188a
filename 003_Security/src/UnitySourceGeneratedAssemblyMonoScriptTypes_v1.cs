using System.Runtime.CompilerServices;
using System.CodeDom.Compiler;
using System.ComponentModel;

[EditorBrowsable(EditorBrowsableState.Never)]
[GeneratedCode("Unity.MonoScriptGenerator.MonoScriptInfoGenerator", null)]
class UnitySourceGeneratedAssemblyMonoScriptTypes_v1
{
    private struct MonoScriptData
    {
        public byte[] FilePathsData;
        public byte[] TypesData;
        public int TotalTypes;
        public int TotalFiles;
        public bool IsEditorOnly;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    static MonoScriptData Get()
    {
        return new MonoScriptData
        {
            FilePathsData = new byte[]{0,0,0,1,0,0,0,55,92,65,115,115,101,116,115,92,83,99,114,105,112,116,92,85,110,105,116,121,80,117,114,99,104,97,115,105,110,103,92,103,101,110,101,114,97,116,101,100,92,65,112,112,108,101,84,97,110,103,108,101,46,99,115,0,0,0,1,0,0,0,60,92,65,115,115,101,116,115,92,83,99,114,105,112,116,92,85,110,105,116,121,80,117,114,99,104,97,115,105,110,103,92,103,101,110,101,114,97,116,101,100,92,71,111,111,103,108,101,80,108,97,121,84,97,110,103,108,101,46,99,115},
            TypesData = new byte[]{0,0,0,0,43,85,110,105,116,121,69,110,103,105,110,101,46,80,117,114,99,104,97,115,105,110,103,46,83,101,99,117,114,105,116,121,124,65,112,112,108,101,84,97,110,103,108,101,0,0,0,0,48,85,110,105,116,121,69,110,103,105,110,101,46,80,117,114,99,104,97,115,105,110,103,46,83,101,99,117,114,105,116,121,124,71,111,111,103,108,101,80,108,97,121,84,97,110,103,108,101},
            TotalFiles = 2,
            TotalTypes = 2,
            IsEditorOnly = false
        };
    }
}
