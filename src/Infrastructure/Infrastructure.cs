/*
 * Configures the static AutoMapper mapper once per process: AutoMapperRun.Start creates an
 * Infrastructure under a lock, its constructor clears the mapper and registers profiles found in
 * the named assembly, and later calls return that same instance.
 */
using AutoMapper;

namespace SelroTro.ProfiBiznesWS.Infrastructure
{
    public sealed class Infrastructure
    {
        public Infrastructure()
        {
            Mapper.Reset();
            Mapper.Initialize(cfg => { cfg.AddProfiles("KsztaltowanieCeny.Logic"); });
        }

    }

    public static class AutoMapperRun
    {
        public static bool IsInitialised;

        public static Infrastructure infrastructure;

        public static object lockObject = new object();

        public static Infrastructure Start()
        {

            // The lock makes the flag check and the creation a single step, so two concurrent
            // first calls build only one Infrastructure.
            lock (lockObject) 
            {
                if (!IsInitialised) 
                {
                    infrastructure = new Infrastructure();
                    IsInitialised = true;
                    return infrastructure;
                }

                return infrastructure;
            }
        }
    }
}
