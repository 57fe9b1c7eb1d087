namespace Tanks {
    public static class Heap {
        /// <summary>
        /// True until an account is linked.
        /// </summary>
        public static bool GPNeedLink = true;
    }
}
