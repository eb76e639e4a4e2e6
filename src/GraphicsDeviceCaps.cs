using System;
using System.Collections.Generic;
using EvaDotNet.DirectX.DXGI;
using EvaDotNet.DirectX.D3D11;

namespace UiCore.Code
{
    public class GraphicsDeviceCaps
    {
        public static GraphicsDeviceCaps Instance
        {
            get { return sm_instance; }
        }

        public GraphicsDeviceCaps()
        {
            MaxMsaaSampleCount = 1;
            MaxAfAnisotropy = 1;

            try
            {
                using (var factory = new EvaDotNet.DirectX.DXGI.Factory1())
                using (var adapter = factory.EnumAdapters(0))
                {
                    DxFeatureLevel = SupportedDxFeatureLevel(adapter);
                    m_resolutions = SupportedDxResolutions(adapter);
                }
            }
            catch (EvaDotNet.DirectX.Exception)
            {
                DxFeatureLevel = new DxFeatureLevel(0, 0);
                m_resolutions = new List<Resolution>();
            }

            var resolutionSet = new HashSet<Resolution>(m_resolutions, new ResolutionEqualityComparer());
            resolutionSet.Add( new Resolution(1920, 1080));
            resolutionSet.Add( new Resolution(1280, 720));
            resolutionSet.Add( new Resolution(1024, 600));
            
            m_resolutions.Clear();
            m_resolutions.AddRange(resolutionSet);
        }

        public DxFeatureLevel DxFeatureLevel { get; private set; }
        public List<Resolution> Resolutions { get { return m_resolutions; } }
        public int MaxMsaaSampleCount { get; private set; }
        public int MaxAfAnisotropy { get; private set; }

        private static DxFeatureLevel SupportedDxFeatureLevel( EvaDotNet.DirectX.DXGI.Adapter1 adapter )
        {
            try
            {
                if (adapter == null)
                {
                    return new DxFeatureLevel(0, 0);
                }

                var featureLevels = new FeatureLevel[] 
                { 
                    FeatureLevel.Level_11_0,
                    FeatureLevel.Level_10_1,
                    FeatureLevel.Level_10_0,
                    FeatureLevel.Level_9_3,
                    FeatureLevel.Level_9_2,
                    FeatureLevel.Level_9_1
                };
	
                using (var device = new EvaDotNet.DirectX.D3D11.Device(adapter, DriverType.Unknown, DeviceCreationFlags.None, featureLevels))
                {
                    switch( device.FeatureLevel )
                    {
                        case FeatureLevel.Level_9_1: return new DxFeatureLevel(9,1);
                        case FeatureLevel.Level_9_2: return new DxFeatureLevel(9,2);
                        case FeatureLevel.Level_9_3: return new DxFeatureLevel(9,3);
                        case FeatureLevel.Level_10_0: return new DxFeatureLevel(10,0);
                        case FeatureLevel.Level_10_1: return new DxFeatureLevel(10,1);
                        case FeatureLevel.Level_11_0: return new DxFeatureLevel(11,0);
                        default: return new DxFeatureLevel(0,0);
                    }
                }
            }
            catch( EvaDotNet.DirectX.Exception )
            {
                return new DxFeatureLevel(0,0);
            }
        }

        private static List<Resolution> SupportedDxResolutions(EvaDotNet.DirectX.DXGI.Adapter1 adapter)
        {
            try
            {
                if( adapter == null )
                {
                    return new List<Resolution>();
                }
                
                using (var output = adapter.EnumOutpus(0))
                {
                    if( output == null )
                    {
                        return new List<Resolution>();
                    }

                    var descriptions = output.GetDisplayModeList(Format.Format_R8G8B8A8_UNorm_SRGB, EnumModesFlags.Interlaced | EnumModesFlags.Scaling);
                    var resSet = new HashSet<Resolution>(new ResolutionEqualityComparer());

                    foreach( var desc in descriptions )
                    {
                        resSet.Add(new Resolution(desc.Width, desc.Height) );
                    }

                    return new List<Resolution>(resSet);    
                }
            }
            catch( EvaDotNet.DirectX.Exception )
            {
                return new List<Resolution>();
            }
        }

        List<Resolution> m_resolutions;

        private static GraphicsDeviceCaps sm_instance = new GraphicsDeviceCaps();
    }
}
