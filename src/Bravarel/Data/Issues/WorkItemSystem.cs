/*
 * DevOps takes the value 2, following Jira's explicit 1.
 */
namespace Bravarel.Data.Issues
{
    public enum WorkItemSystem
    {
        Jira = 1,
        DevOps
    }
}
