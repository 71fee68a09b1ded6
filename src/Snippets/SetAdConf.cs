/*
 * Chooses whether ad configuration is applied later or immediately.
 */
namespace Snippets
{
    public enum SetAdConf { Delayed, SetConfigurationImmediately}

 
}
