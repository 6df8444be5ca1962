/*
 * Maps the local name of an IXSL extension element to a new instance of its implementation class,
 * through one static creator.
 */
using Saxon.Eej.xsltextn;
namespace Saxon.Eej.ee.extfn.js
{
    /// <summary>
    /// Abstract with a protected constructor, so it can't be instantiated directly; it is used
    /// through the static FACTORY.
    /// </summary>
    public abstract class IXSLElementFactory {

        protected IXSLElementFactory() {
        }

        /// <summary>
        /// Builds a new object on every lookup; any local name not listed yields null rather than
        /// throwing.
        /// </summary>
        public static readonly ExtensionElementCreator FACTORY = localname  => {
            switch (localname) {
                case "schedule-action":
                    return  new IXSLScheduleAction();
                case "set-attribute":
                    return  new IXSLSetAttribute();
                case "remove-attribute":
                    return   new IXSLRemoveAttribute();
                case "set-property":
                    return new IXSLSetProperty();
                case "remove-property":
                    return   new IXSLRemoveProperty();
                case "set-style":
                    return  new IXSLSetStyle();
                case "promise":
                    return   new IXSLPromise();
                default:
                    return  null;
            }
            };
        }
}
