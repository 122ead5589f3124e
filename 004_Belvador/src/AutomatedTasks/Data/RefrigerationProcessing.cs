/*
 * Declares an empty class in the AutomatedTasks.Data namespace, with no members.
 */
using BaseApplication;

namespace AutomatedTasks.Data
{
    class RefrigerationProcessing
    {
    }
}
