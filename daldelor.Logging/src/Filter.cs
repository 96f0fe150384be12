/*
 * Per-level choice of a filtering logger: pass an entry on or drop it.
 */
namespace daldelor.Logging {
    public enum Filter { Pass, Discard }
}
