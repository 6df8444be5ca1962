using Saxon.Hej;
using Saxon.Hej.om;
using Saxon.Hej.trans;

namespace Saxon.Eej.trans
{
    /// <summary>
    /// A SimpleMode that, when declared streamable, computes its streamability and
    /// inverts its streamable template rules.
    /// </summary>

    public class ModePE : SimpleMode
    {

        public ModePE(StructuredQName modeName) : base(modeName)
        {
        }



        public override void prepareStreamability()
        {
            if (isDeclaredStreamable())
            {
                // Streamability is only computed for modes declared streamable; other modes skip
                // both steps.
                computeStreamability();
                // if the mode is streamable, we invert the rules as well, because we can have union rules as
                // well as union modes.
                invertStreamableTemplates();
            }
        }
    }

}
