global using cfg;
global using cfg.Game;
global using GameProto;
